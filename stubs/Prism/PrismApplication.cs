// Stand-in for Prism (Prism.Forms/DryIoc): application base class and the alert/confirm services.
using System.Threading.Tasks;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    /// <summary>
    /// Builds the container, registers the framework services, then the platform's and the app's
    /// types, and calls OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new Container();
            var navigationService = new NavigationService(this, container);
            var dialogs = new PageDialogService(navigationService);
            NavigationService = navigationService;
            container.RegisterInstance<INavigationService>(navigationService);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterInstance<IPageDialogService>(dialogs);
            container.RegisterInstance<Prism.Services.Dialogs.IDialogService>(dialogs);
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        /// <summary>True when the user picks the accept button.</summary>
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    /// <summary>Asks through the top page's DisplayAlert, on the main thread.</summary>
    internal sealed class PageDialogService : IPageDialogService, Dialogs.IDialogService
    {
        private readonly NavigationService navigation;

        public PageDialogService(NavigationService navigation) => this.navigation = navigation;

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            NavigationService.OnMainThread(() => navigation.CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton));

        public Task<bool> ConfirmAsync(string message) => DisplayAlertAsync("", message, "OK", "Cancel");
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        /// <summary>True when the user confirms.</summary>
        Task<bool> ConfirmAsync(string message);
    }
}
