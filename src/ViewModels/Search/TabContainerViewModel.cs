/*
 * Backs the tab container's toolbar commands. Two of them navigate to the settings and
 * search-options pages by name. The refresh command saves the settings, resets the spare-time
 * calculation and broadcasts a refresh request through the event aggregator.
 */
using Prism.Events;
using Prism.Navigation;
using PrinoTra.PubSubEvents;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Search
{
    public class TabContainerViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ICalendarService calendarService;
        private readonly ISettingsService settingsService;

        public Command SettingsCommand { get; set; }
        public Command RefreshCommand { get; set; }

        public Command SearchOptionsCommand { get; set; }

        public TabContainerViewModel(INavigationService navigationService, IEventAggregator eventAggregator, ICalendarService calendarService, ISettingsService settingsService) : base(navigationService)
        {
            this.eventAggregator = eventAggregator;
            this.calendarService = calendarService;
            this.settingsService = settingsService;
            SettingsCommand = new Command(SettingsClicked);
            RefreshCommand = new Command(Refresh);
            SearchOptionsCommand = new Command(SearchOptionsClicked);
        }

        private void SettingsClicked()
        {
            NavigationService.NavigateAsync("SettingPage");
        }

        private void SearchOptionsClicked()
        {
            NavigationService.NavigateAsync("SearchOptionsPage");
        }

        /// <summary>
        /// The reset and the publish run in the save's continuation, after the save task ends, even
        /// if it faulted. This continuation may run off the UI thread, so subscribers that update
        /// the UI have to marshal to it themselves.
        /// </summary>
        private void Refresh()
        {
            settingsService.SaveSettings().ContinueWith((r) =>
            {
                calendarService.ResetSpareTimeCalculationTime();
                eventAggregator.GetEvent<RefreshRequestedEvent>().Publish();
            });

        }
    }
}
