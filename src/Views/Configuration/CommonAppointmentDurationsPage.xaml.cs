/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; constructing the page
 * just loads that layout.
 */
using Syncfusion.SfNumericUpDown.XForms;
using PrinoTra.Controls;
using PrinoTra.Converters;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonAppointmentDurationsPage : ContentPage
    {
        public CommonAppointmentDurationsPage()
        {
            // Builds the controls declared in the page's XAML, and any named elements stay null
            // until this call runs.
            InitializeComponent();
        }
    }
}
