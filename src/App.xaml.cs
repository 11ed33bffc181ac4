using Prism;
using Prism.DryIoc;
using Prism.Navigation;
using Syncfusion.Licensing;
using PrinoTra.ViewModels;
using PrinoTra.Views;
using Xamarin.Forms;

namespace PrinoTra
{
    public partial class App : PrismApplication
    {
        public App(IPlatformInitializer initializer = null) : base(initializer) {}

        protected override async void OnInitialized()
        {
		    // Must run before InitializeComponent and before any Syncfusion control, such as the
		    // loading page's busy indicator, is created.
		    SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            // This name must match the LoadingPage registration below, which defaults to the class
            // name.
            await NavigationService.NavigateAsync("LoadingPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {		
            // Each page is registered under its class name, and navigation strings must match it
            // exactly.
            containerRegistry.RegisterForNavigation<LoadingPage, LoadingViewModel>();
            containerRegistry.RegisterForNavigation<CalendarPage, CalendarViewModel>();
            containerRegistry.RegisterForNavigation<AddEditEntityPage, AddEditEntityViewModel>();
            containerRegistry.RegisterForNavigation<EntityListingPage, EntityListingViewModel>();
            containerRegistry.RegisterForNavigation<EntityDetailsPage, EntityDetailsViewModel>();
            containerRegistry.RegisterForNavigation<EntityPickerPage, EntityPickerViewModel>();
            containerRegistry.RegisterForNavigation<RuleDisplayPage>();
            containerRegistry.RegisterForNavigation<ExportPage, ExportViewModel>();
            containerRegistry.RegisterForNavigation<AccountPage, AccountViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsViewModel>();
        }
    }
}
