using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace PrinoTra
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)] 
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Loads the build-compiled XAML; Preserve keeps the linker from stripping members.
            InitializeComponent();
        }
    }
}
