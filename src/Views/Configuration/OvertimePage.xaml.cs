/*
 * Code-behind for a Xamarin.Forms page; the constructor only builds the XAML-defined view and
 * keeps no state.
 */
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OvertimePage : ContentPage
    {
        public OvertimePage()
        {
            // Builds the page's XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
