using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaysOffPage : ContentPage {
    }
}
