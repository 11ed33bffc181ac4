/*
 * Shows the summary validation message whenever the summary entry is empty or whitespace, checking
 * as the text changes and again when the button is clicked.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Add
{
    /// <summary>
    /// Add appointment view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAppointmentPage : ContentPage
    {
        public AddAppointmentPage()
        {
            InitializeComponent();
        }

        private void SummaryText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Null, empty or whitespace-only text shows the message; for example "  " shows it and
            // "a" hides it.
            SummaryValidation.IsVisible = string.IsNullOrWhiteSpace(SummaryText.Text);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Repeats the check on click to cover a summary that was never edited and so raised no
            // TextChanged.
            SummaryValidation.IsVisible = string.IsNullOrWhiteSpace(SummaryText.Text);
        }
    }
}
