/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from its compiled XAML.
 */
using Syncfusion.XForms.PopupLayout;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayWorkingHoursPage : ContentPage
    {
        public DayWorkingHoursPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
