/*
 * Boots the Prism application on the DryIoc container. Prism first calls RegisterTypes to pair
 * each page with its view model and register the shared services. It then calls OnInitialized,
 * which registers the Syncfusion license, loads the app's XAML resources and navigates to the
 * loading page. Pages are reached by navigation key, so any page passed to NavigateAsync must be
 * registered in RegisterTypes.
 */
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Syncfusion.Licensing;
using PrinoTra.Resx;
using PrinoTra.ServiceImpelementations;
using PrinoTra.Services;
using PrinoTra.ViewModels;
using PrinoTra.ViewModels.Add;
using PrinoTra.ViewModels.Configuration;
using PrinoTra.ViewModels.Search;
using PrinoTra.Views;
using PrinoTra.Views.Add;
using PrinoTra.Views.Configuration;
using PrinoTra.Views.Search;
using Xamarin.Forms;

namespace PrinoTra
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Platform projects may pass an initializer to add their own registrations; null adds
        /// none.
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer) {}

        protected override async void OnInitialized()
        {
		    // The license is registered before InitializeComponent, so it is in place before XAML
		    // resources or pages create Syncfusion controls.
		    SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            // The key matches the type name registered in RegisterTypes; an unregistered key
            // cannot be resolved to a page.
            await NavigationService.NavigateAsync("LoadingPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {		
            // Without an explicit name, each page's type name becomes its navigation key, and
            // Prism attaches the paired view model when the page is created.
            containerRegistry.RegisterForNavigation<LoadingPage, LoadingViewModel>();
            containerRegistry.RegisterForNavigation<CalendarPage, CalendarViewModel>();
            containerRegistry.RegisterForNavigation<TabbedContainerPage, TabContainerViewModel>();
            containerRegistry.RegisterForNavigation<InstantSearchPage, InstantSearchViewModel>();
            containerRegistry.RegisterForNavigation<AgendaPage, AgendaViewModel>();
            containerRegistry.RegisterForNavigation<SearchOptionsPage, SearchOptionsViewModel>();
            containerRegistry.RegisterForNavigation<SettingPage, SettingViewModel>();
            containerRegistry.RegisterForNavigation<CalendarSelectionPage, CalendarSelectionViewModel>();
            containerRegistry.RegisterForNavigation<WorkingPlanPage, WorkingPlanViewModel>();
            containerRegistry.RegisterForNavigation<DayWorkingHoursPage, DayWorkingHoursViewModel>();
            containerRegistry.RegisterForNavigation<DaysOffPage, DaysOffViewModel>();
            containerRegistry.RegisterForNavigation<OvertimePage, OvertimeViewModel>();
            containerRegistry.RegisterForNavigation<CommonAppointmentDurationsPage, CommonAppointmentDurationsViewModel>();
            containerRegistry.RegisterForNavigation<LanguageSelectionPage, LanguageSelectionViewModel>();
            containerRegistry.RegisterForNavigation<AddAppointmentPage, AddAppointmentViewModel>();

            // The settings, calendar and helper services hold state, so each has one instance.
            containerRegistry.RegisterSingleton<IHelperService, HelperService>();
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<ICalendarService, CalendarService>();
            // Registered without a singleton, so each resolution creates a new MessageService.
            containerRegistry.Register<IMessageService, MessageService>();
            // XAML and view-model constructors read ResourceLoader.Instance, which this creates.
            containerRegistry.RegisterInstance(new ResourceLoader(AppResources.ResourceManager));
        }
    }
}
