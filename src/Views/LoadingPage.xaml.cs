/*
 * Code-behind for the startup page; it only loads the compiled XAML, leaving behavior to the
 * registered view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrinoTra.ViewModels;

namespace PrinoTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            InitializeComponent();
        }
    }
}
