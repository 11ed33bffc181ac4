/*
 * Base for the view models. It holds the Prism navigation service for subclasses and a bindable
 * Title. It also provides empty virtual hooks for Prism's initialize, navigation and destroy
 * callbacks, so each subclass overrides only those it uses.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace PrinoTra.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, IInitialize, IDestructible
    {
        protected INavigationService NavigationService { get; private set; }

        string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void Initialize(INavigationParameters parameters) { }

        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }

        public virtual void Destroy() { }
    }
}
