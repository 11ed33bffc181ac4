/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that only loads its markup; Preserve keeps
 * its members from linker removal.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkingPlanPage : ContentPage
    {
        public WorkingPlanPage()
        {
            // Builds the controls declared in the XAML; named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
