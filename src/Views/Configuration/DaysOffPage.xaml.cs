using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaysOffPage : ContentPage {
        public DaysOffPage() {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
