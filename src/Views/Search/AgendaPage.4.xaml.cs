using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using PrinoTra.Base;
using PrinoTra.Models;
using PrinoTra.DataTemplates;

namespace PrinoTra.Views.Search {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    [XamlFilePath ("Views\\Search\\AgendaPage.xaml")]
    public partial class AgendaPage : Xamarin.Forms.ContentPage {
    }
}
