/*
 * A Xamarin.Forms tabbed page whose tabs and layout come entirely from its XAML, compiled at build
 * time.
 */
using PrinoTra.ViewModels.Search;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedContainerPage : Xamarin.Forms.TabbedPage
    {
        public TabbedContainerPage()
        {
            // Builds the tabs declared in XAML; anything reading named elements must run after
            // this call.
            InitializeComponent();
        }
    }
}
