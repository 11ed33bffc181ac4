/*
 * Hosts a Syncfusion calendar on a Xamarin.Forms page and sets the calendar's locale to the
 * current thread's UI culture whenever its binding context changes.
 */
using System;
using Syncfusion.SfCalendar.XForms;
using PrinoTra.Resx;
using PrinoTra.ViewModels.Search;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SfCalendar = Syncfusion.SfCalendar.XForms.SfCalendar;

namespace PrinoTra.Views.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
        }
        private void calendar_BindingContextChanged(object sender, EventArgs e)
        {
            SfCalendar calendar = sender as SfCalendar;
            // Runs on every binding-context change, so the calendar's locale keeps following the
            // current UI culture.
            calendar.Locale = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }
    }
}
