/*
 * Backs the agenda tab. When the tab becomes active, it reads the settings and validates the
 * available calendars. If a non-stale calendar is selected, it calculates spare time up to the
 * chosen date option and shows the filtered events. Tab activation arrives through IActiveAware's
 * IsActive, which a PropertyChanged handler turns into OnNavigatedTo or OnNavigatedFrom calls.
 * OnNavigatedTo loads data and subscribes to display-orientation changes and refresh requests;
 * OnNavigatedFrom removes both subscriptions and clears the shown state after a delay. Results are
 * applied on the main thread and only while the tab is still active.
 */
using Prism;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.PubSubEvents;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Search
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class AgendaViewModel : ViewModelBase, IActiveAware
    {
        /// <summary>
        /// Starts empty, so HasEvents is false before the first load; FillData and OnNavigatedFrom
        /// later replace it, sometimes with null.
        /// </summary>
        ObservableCollection<Event> displayedEvents = new ObservableCollection<Event>();
        private bool isInvalidCalendarOptionsShown;
        private bool isLoading;
        private bool isActive;
        private bool isStaleCalendarWarningShown;
        private bool isValidCalendarOptionsShown;
        private bool isShowOccupiedEvents;
        private Calendar currentCalendar;
        private string searchOptionsUsed;
        private readonly ISettingsService settingsService;
        private readonly ICalendarService calendarService;
        private readonly IHelperService helperService;
        private readonly IEventAggregator eventAggregator;

        private StackOrientation orientation;

        public AgendaViewModel(IEventAggregator eventAggregator,
                               INavigationService navigationService,
                               ISettingsService settingsService,
                               ICalendarService calendarService,
                               IHelperService helperService) : base(navigationService)
        {
            this.eventAggregator = eventAggregator;
            this.settingsService = settingsService;
            this.calendarService = calendarService;
            this.helperService = helperService;

            GoToConfigurationCommand = new Command(GoToConfigurationClicked);
            EventTappedCommand = new Command<Event>(EventTapped);
            RefreshCommand = new Command(Refresh);

            Title = ResourceLoader.Instance.GetString("AGENDA");

            // The handler is attached only after a 500 ms delay, from a thread-pool continuation,
            // so IsActive changes made before then do not start a load.
            Task.Delay(500).ContinueWith(r =>
            {
                PropertyChanged += AgendaViewModel_PropertyChanged;
            });
        }

        public Command GoToConfigurationCommand { get; set; }
        public Command<Event> EventTappedCommand { get; set; }
        public Command RefreshCommand { get; set; }

        /// <summary>
        /// Checks for null because FillData and OnNavigatedFrom set DisplayedEvents to null when
        /// nothing should be listed.
        /// </summary>
        public bool HasEvents => DisplayedEvents != null && DisplayedEvents.Any();

        public ObservableCollection<Event> DisplayedEvents
        {
            get => displayedEvents;
            set
            {
                SetProperty(ref displayedEvents, value);
                 // HasEvents is computed, so it needs its own notification whenever the collection
                 // reference changes; adding or removing items inside the collection does not
                 // raise it.
                 RaisePropertyChanged(nameof(HasEvents));
            }
        }

        public bool IsShowOccupiedEvents
        {
            get => isShowOccupiedEvents;
            set => SetProperty(ref isShowOccupiedEvents, value);

        }

        public string ConfigurationRequiredString => ResourceLoader.Instance.GetString("CONFIGURATION_REQUIRED");
        public string ConfigurationInstructionsString => ResourceLoader.Instance.GetString("CONFIGURATION_INSTRUCTIONS");
        public string StaleCalendarWarningString => ResourceLoader.Instance.GetString("STALE_CALENDAR_WARNING");
        public string SettingsString => ResourceLoader.Instance.GetString("SETTINGS");


        public bool IsStaleCalendarWarningShown
        {
            get => isStaleCalendarWarningShown;
            set => SetProperty(ref isStaleCalendarWarningShown, value);
        }

        public string SearchOptionsUsed
        {
            get => searchOptionsUsed;
            set => SetProperty(ref searchOptionsUsed, value);
        }

        public StackOrientation Orientation
        {
            get => orientation;
            set => SetProperty(ref orientation, value);
        }


        public bool IsInvalidCalendarOptionsShown
        {
            get => isInvalidCalendarOptionsShown;
            set => SetProperty(ref isInvalidCalendarOptionsShown, value);
        }

        public bool IsValidCalendarOptionsShown
        {
            get => isValidCalendarOptionsShown;
            set => SetProperty(ref isValidCalendarOptionsShown, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public Calendar CurrentCalendar
        {
            get => currentCalendar;
            set => SetProperty(ref currentCalendar, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Resets the calculation time held by the calendar service, then reloads through the same
        /// path used on activation.
        /// </summary>
        void Refresh()
        {
            calendarService.ResetSpareTimeCalculationTime();
            FillData();
        }

        void EventTapped(Event currentEvent)
        {
            // Tapping an occupied event does nothing. An available slot opens the add-appointment
            // page with the slot's start time as the navigation parameter.
            if (!currentEvent.IsAvailable) return;
            NavigationParameters navParameters = new NavigationParameters();
            navParameters.Add(Constants.NavigationParamDateTime, currentEvent.Start);
            NavigationService.NavigateAsync($"{nameof(Views.Add.AddAppointmentPage)}", navParameters);
        }

        /// <summary>
        /// Settings and the selected duration are read synchronously on the caller's thread. The
        /// calendar lookup and the spare-time calculation then run as chained continuations, and
        /// the final step is marshalled to the main thread.
        /// </summary>
        private void FillData()
        {
            IsLoading = true;

            Settings appSettings = settingsService.GetSettings();
            CommonDuration selectedDuration = settingsService.GetSelectedCommonDuration();
            IsShowOccupiedEvents = appSettings.IsShowOccupiedEvents;

            calendarService.GetAndValidateAvailableCalendars().ContinueWith(r =>
            {
                // A failed lookup or calculation only ends the loading state.
                if (r.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                List<Calendar> calendars = r.Result;

                // A selection counts as valid only when a current calendar exists and is not
                // stale. For example, a stale calendar gives false, so the else branch shows the
                // stale warning and clears the list.
                bool _isValidCalendarOptionsShown = appSettings.CurrentCalendar != null && !appSettings.CurrentCalendar.IsStale;

                if (_isValidCalendarOptionsShown)
                {
                    List<DateUntilOption> dateOptions = settingsService.GetDateUntilOptions();
                    // The stored index is used directly, so it must lie within the list that
                    // GetDateUntilOptions returns.
                    DateUntilOption selectedDateUntilOption = dateOptions[appSettings.SelectedDateUntilOptionIndex];

                    calendarService.CalculateSpareTime(DateTime.Now, selectedDateUntilOption.DateUntil).ContinueWith(r1 =>
                    {
                        if (r1.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                        var events = r1.Result;
                        // With occupied events shown, every occupied event stays, and free slots
                        // stay only if they last at least the selected duration. Otherwise
                        // occupied events are dropped and the same duration rule applies to free
                        // slots. For example, a 30-minute minimum keeps a 45-minute slot and drops
                        // a 20-minute one. A duration without Minutes applies no length filter.
                        if (IsShowOccupiedEvents)
                        {
                            if (selectedDuration.Minutes.HasValue) events = events.Where(e => !e.IsAvailable || (e.IsAvailable && e.Duration.TotalMinutes >= selectedDuration.Minutes.Value));
                        }
                        else
                        {
                            events = events.Where(e => e.IsAvailable);
                            if (selectedDuration.Minutes.HasValue) events = events.Where(e => e.Duration.TotalMinutes >= selectedDuration.Minutes.Value);
                        }

                        // Results are applied after a further 500 ms on the main thread. If the
                        // tab was left in the meantime, IsActive is false and nothing here is
                        // applied.
                        Task.Delay(500).ContinueWith(t =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (IsActive)
                                {
                                    IsInvalidCalendarOptionsShown = !_isValidCalendarOptionsShown;
                                    CurrentCalendar = appSettings.CurrentCalendar;
                                    // CurrentCalendar is non-null here because this branch runs
                                    // only after the validity check passed. The format receives
                                    // the calendar summary and the end date as a short date
                                    // string.
                                    SearchOptionsUsed = string.Format(ResourceLoader.Instance.GetString("SEARCH_OPTIONS_USED"), CurrentCalendar.Summary, selectedDateUntilOption.DateUntil.ToShortDateString());
                                    IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;
                                    IsValidCalendarOptionsShown = _isValidCalendarOptionsShown;

                                    // The Where filters above are deferred, so they are evaluated
                                    // here, on the main thread, when the collection is built.
                                    DisplayedEvents = new ObservableCollection<Event>(events);

                                    IsLoading = false;
                                }
                            });
                        });
                    });
                }
                else
                {
                    // Without a valid calendar, no spare time is calculated. After the same delay
                    // and active check, the stale or configuration-required state is shown and the
                    // list is cleared.
                    Task.Delay(500).ContinueWith(t =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (IsActive)
                            {
                                IsInvalidCalendarOptionsShown = !_isValidCalendarOptionsShown;
                                IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;
                                CurrentCalendar = appSettings.CurrentCalendar;
                                SearchOptionsUsed = null;
                                IsValidCalendarOptionsShown = _isValidCalendarOptionsShown;
                                IsLoading = false;
                                DisplayedEvents = null;
                            }
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Reacting to IsActive gives tab switches the same load and clear behaviour as page
        /// navigation.
        /// </summary>
        private void AgendaViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsActive))
            {
                // The parameters are null here; neither override in this class reads them.
                if (IsActive) OnNavigatedTo(null); else OnNavigatedFrom(null);
            }
        }

        private void GoToConfigurationClicked(object obj)
        {
            NavigationService.NavigateAsync($"{nameof(Views.Configuration.SettingPage)}");
        }

        /// <summary>
        /// Re-raising these computed strings makes bound labels read their current text from the
        /// resource loader again on each activation.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(ConfigurationRequiredString));
            RaisePropertyChanged(nameof(ConfigurationInstructionsString));
            RaisePropertyChanged(nameof(SettingsString));
            RaisePropertyChanged(nameof(StaleCalendarWarningString));

            FillData();

            Orientation = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape ? StackOrientation.Horizontal : StackOrientation.Vertical;

            // Each activation adds this handler and OnNavigatedFrom removes it, so the two calls
            // must stay paired.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;

            // The handler runs on the UI thread and reloads only while the tab is active.
            eventAggregator.GetEvent<RefreshRequestedEvent>().Subscribe(RefreshRequestedEventHandler, ThreadOption.UIThread);
            
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Clearing waits the same 500 ms used before results are applied. Setting IsLoading to
            // false ends the loading state left by an in-flight load whose result is skipped once
            // IsActive is false.
            Task.Delay(500).ContinueWith(r =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsInvalidCalendarOptionsShown = false;
                    IsLoading = false;
                    SearchOptionsUsed = null;
                    DisplayedEvents = null;
                });
            });

            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;

            // Unsubscribing here balances the subscription made in OnNavigatedTo.
            eventAggregator.GetEvent<RefreshRequestedEvent>().Unsubscribe(RefreshRequestedEventHandler);

            base.OnNavigatedFrom(parameters);
        }

        private void RefreshRequestedEventHandler()
        {
            if (IsActive) FillData();
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Landscape maps to Horizontal, and every other orientation maps to Vertical; for
            // example, portrait or an unknown orientation gives Vertical.
            Orientation = e.DisplayInfo.Orientation == DisplayOrientation.Landscape ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }
    }
}
