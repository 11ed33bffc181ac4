/*
 * Code-behind for a page whose layout is declared in XAML and compiled ahead of time.
 */
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantSearchPage : ContentPage
    {
        public InstantSearchPage()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
