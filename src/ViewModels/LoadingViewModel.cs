/*
 * Shows a loading state while the settings service initializes the app. When initialization
 * completes, it clears that state and navigates to the tabbed search container.
 */
using Prism.Navigation;
using Xamarin.Forms;
using PrinoTra.Services;

namespace PrinoTra.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class LoadingViewModel : ViewModelBase
    {
        private bool isLoading;
        private readonly ISettingsService settingsService;

        public LoadingViewModel(INavigationService navigationService, ISettingsService settingsService) : base(navigationService)
        {
            this.settingsService = settingsService;
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsLoading = true;
            // The continuation has no options, so it runs whether initialization succeeds or
            // faults, and navigation happens either way. It may run off the UI thread, so the work
            // is marshalled to the main thread.
            settingsService.InitializeApp().ContinueWith((r) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoading = false;
                    NavigationService.NavigateAsync($"{nameof(Views.Search.TabbedContainerPage)}");
                });
            });

            base.OnNavigatedTo(parameters);
        }
    }
}
