/*
 * Shows the search options page and writes each choice straight to the shared settings: a
 * preferred duration, a date-until limit, and two switches for occupied and all-day events.
 * Opening the page fills the switches and lists from the settings after a short delay on the main
 * thread. Only then does it subscribe to its own PropertyChanged event, so the initial values are
 * not written back. After that, flipping either switch goes through the property-change handler,
 * which stores the value, saves and navigates back. Picking a date-until option saves and
 * navigates back directly, and the subscription is removed when the page is left.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using PrinoTra.Services;
using Xamarin.Forms;
using System.ComponentModel;
using PrinoTra.Models;
using PrinoTra.Resx;

namespace PrinoTra.ViewModels.Search
{
    public class SearchOptionsViewModel : ViewModelBase
    {
        private readonly ICalendarService calendarService;
        private readonly ISettingsService settingsService;
        private bool includeOccupiedEvents;
        private bool ignoreAllDayEvents;
        private List<CommonDuration> commonDurations;
        private List<DateUntilOption> dateUntilOptions;

        public Command<CommonDuration> CommonDurationTappedCommand { get; set; }
        public Command<DateUntilOption> DateUntilTappedCommand { get; set; }
        public Command ToggleIncludeOccupiedEventsCommand { get; set; }
        public Command ToogleIgnoreAllDayEventsCommand { get; set; }

        public bool IgnoreAllDayEvents
        {
            get => ignoreAllDayEvents;
            set => SetProperty(ref ignoreAllDayEvents, value);
        }

        public bool IncludeOccupiedEvents
        {
            get => includeOccupiedEvents;
            set => SetProperty(ref includeOccupiedEvents, value);
        }

        public List<CommonDuration> CommonDurations
        {
            get => commonDurations;
            set => SetProperty(ref commonDurations, value);
        }

        public List<DateUntilOption> DateUntilOptions
        {
            get => dateUntilOptions;
            set => SetProperty(ref dateUntilOptions, value);
        }

        public SearchOptionsViewModel(INavigationService navigationService, ICalendarService calendarService, ISettingsService settingsService) : base(navigationService)
        {
            this.calendarService = calendarService;
            this.settingsService = settingsService;

            Title = ResourceLoader.Instance.GetString("SEARCH_OPTIONS");
            CommonDurationTappedCommand = new Command<CommonDuration>(CommonDurationTapped);
            DateUntilTappedCommand = new Command<DateUntilOption>(DateUntilTapped);
            ToggleIncludeOccupiedEventsCommand = new Command(ToggleIncludeOccupiedEvents);
            ToogleIgnoreAllDayEventsCommand = new Command(ToogleIgnoreAllDayEvents);

        }

        /// <summary>
        /// Clears the flag on every duration and sets it on the tapped one, so only that duration
        /// stays marked. It then saves the settings and returns to the previous page half a second
        /// later.
        /// </summary>
        private void CommonDurationTapped(CommonDuration selected)
        {
            CommonDurations.ForEach(cd => cd.IsSelectedInList = false);
            selected.IsSelectedInList = true;

            settingsService.SaveSettings();

            // Timeout because otherwise the tap animation gets cancelled
            Task.Delay(500).ContinueWith((r) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.GoBackAsync();
                });
            });
        }

        private void ToggleIncludeOccupiedEvents()
        {
            IncludeOccupiedEvents = !IncludeOccupiedEvents;
        }

        private void ToogleIgnoreAllDayEvents()
        {
            IgnoreAllDayEvents = !IgnoreAllDayEvents;
        }

        /// <summary>
        /// Null taps and taps that come before the options are loaded are ignored. The setting
        /// keeps the chosen option's position in the list, so it matches only while
        /// GetDateUntilOptions returns options in the same order; for example, tapping the third
        /// option stores 2.
        /// </summary>
        private void DateUntilTapped (DateUntilOption selectedItem)
        {
            if (selectedItem == null) return;
            if (DateUntilOptions == null) return;

            DateUntilOptions.ForEach(c => c.IsSelectedInList = false);
            selectedItem.IsSelectedInList = true;

            Settings settings = settingsService.GetSettings();
            settings.SelectedDateUntilOptionIndex = DateUntilOptions.IndexOf(selectedItem);
            calendarService.ResetSpareTimeCalculationTime();
            SaveSettingsAndGoBack();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            // These are placeholder values shown until the delayed load below replaces them with
            // the stored settings. The handler is not attached yet, so these assignments save
            // nothing.
            IncludeOccupiedEvents = true;
            IgnoreAllDayEvents = true;

            Task.Delay(200).ContinueWith((r) => 
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    Settings settings = settingsService.GetSettings();
                    IncludeOccupiedEvents = settings.IsShowOccupiedEvents;
                    IgnoreAllDayEvents = settings.IsIgnoreAllDayEvents;
                    List<CommonDuration> durations = settingsService.GetAllCommonDurations();
                    List<DateUntilOption> durationOptions = settingsService.GetDateUntilOptions();
                    int selectedDateUntilOptionIndex = settings.SelectedDateUntilOptionIndex;

                    // Each option's Value is used as a resource key to fill its display label.
                    durationOptions.ForEach(l => l.Label = ResourceLoader.Instance.GetString(l.Value));

                    DateUntilOptions = durationOptions;
                    // The stored index must fall within the returned list, or this indexer throws.
                    DateUntilOptions[selectedDateUntilOptionIndex].IsSelectedInList = true;
                    CommonDurations = durations;

                    // The handler is subscribed last so that the assignments above do not trigger
                    // a save and back navigation.
                    PropertyChanged += SearchOptionsViewModel_PropertyChanged;

                });
            });
  
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            PropertyChanged -= SearchOptionsViewModel_PropertyChanged;
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Only the two switch properties are handled, and any other property name is ignored,
        /// although the settings are fetched first either way. Changing IgnoreAllDayEvents also
        /// resets the spare-time calculation, while IncludeOccupiedEvents only saves.
        /// </summary>
        private void SearchOptionsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Settings settings = settingsService.GetSettings();

            if (e.PropertyName == nameof(IncludeOccupiedEvents))
            {
                settings.IsShowOccupiedEvents = IncludeOccupiedEvents;
                SaveSettingsAndGoBack();
            }
            else if (e.PropertyName == nameof(IgnoreAllDayEvents))
            {
                settings.IsIgnoreAllDayEvents = IgnoreAllDayEvents;
                calendarService.ResetSpareTimeCalculationTime();
                SaveSettingsAndGoBack();
            }
        }

        /// <summary>
        /// Navigation waits for the save task to finish and is marshalled to the main thread. A
        /// plain ContinueWith runs whether or not the save faulted.
        /// </summary>
        private void SaveSettingsAndGoBack()
        {
            settingsService.SaveSettings().ContinueWith((r) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.GoBackAsync();
                });
            });
        }
    }
}
