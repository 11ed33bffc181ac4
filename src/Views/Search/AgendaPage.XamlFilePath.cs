using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using PrinoTra.Models;

namespace PrinoTra.Views.Search {
    [XamlFilePath ("Views\\Search\\AgendaPage.xaml")]
    public partial class AgendaPage : Xamarin.Forms.ContentPage {
    }
}
