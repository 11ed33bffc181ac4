/*
 * Xamarin.Forms page code-behind; construction only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchOptionsPage : ContentPage
    {
        public SearchOptionsPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
