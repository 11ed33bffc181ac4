/*
 * Loads free time slots from the calendar service and shows them on a calendar screen that is
 * activated as a Prism tab. When the screen becomes active, OnNavigatedTo refreshes the localized
 * strings and calls FillData. FillData reads the settings, validates the calendars and calculates
 * spare time up to the chosen end date. It then filters the slots by the selected duration and,
 * after a 500 ms delay on the main thread, publishes events, disabled dates and flags, but only
 * while IsActive is still true. Deactivation clears the displayed data and removes the orientation
 * and refresh subscriptions; the refresh command and RefreshRequestedEvent run FillData again.
 */
using Prism;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using PrinoTra.Models;
using PrinoTra.PubSubEvents;
using PrinoTra.Resx;
using PrinoTra.Services;
using System.Threading.Tasks;
using Color = Xamarin.Forms.Color;

namespace PrinoTra.ViewModels.Search
{
    /// <summary>
    /// Asks the Xamarin linker to keep every member, including ones that are only reached through
    /// bindings.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class CalendarViewModel : ViewModelBase, IActiveAware
    {
        bool isInvalidCalendarOptionsShown;
        bool isLoading;
        bool isActive;
        bool isStaleCalendarWarningShown;
        bool isValidCalendarOptionsShown;
        CalendarEventCollection events;
        List<DateTime> disabledDates;
        DateTime startDate;
        DateTime endDate;
        Models.Calendar currentCalendar;
        string searchOptionsUsed;
        ISettingsService settingsService;
        ICalendarService calendarService;
        public event EventHandler IsActiveChanged;
        IEventAggregator eventAggregator;
        IHelperService helperService;
        StackOrientation orientation;

        /// <summary>
        /// The commands and the title are set up at once, but the activation handler is attached
        /// only after a 500 ms delay, so IsActive changes made before then do not run the
        /// navigation hooks.
        /// </summary>
        public CalendarViewModel(
            IEventAggregator eventAggregator,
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
            EventTappedCommand = new Command<CalendarInlineEvent>(EventTapped);
            RefreshCommand = new Command(Refresh);
            Title = ResourceLoader.Instance.GetString("CALENDAR");

            Task.Delay(500).ContinueWith(r =>
            {
                // This runs on a thread-pool continuation, not on the UI thread.
                PropertyChanged += CalendarViewModel_PropertyChanged;
            });
        }


        public Command GoToConfigurationCommand { get; set; }
        public Command<CalendarInlineEvent> EventTappedCommand { get; set; }

        public Command RefreshCommand { get; set; }
        /// <summary>
        /// Holds every date in the shown period that has no available slot; it is null when no
        /// valid calendar is configured.
        /// </summary>
        public List<DateTime> DisabledDates
        {
            get => disabledDates; set => SetProperty(ref disabledDates, value);
        }
        public CalendarEventCollection Events
        {
            get => events;
            set => SetProperty(ref events, value);
        }
        public DateTime StartDate
        {
            get => startDate;
            set => SetProperty(ref startDate, value);
        }
        public DateTime EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value);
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
        public Models.Calendar CurrentCalendar
        {
            get => currentCalendar;
            set => SetProperty(ref currentCalendar, value);
        }
        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }
        /// <summary>
        /// Bound through RefreshCommand; the service's spare-time calculation time is reset before
        /// FillData starts its own service calls.
        /// </summary>
        void Refresh()
        {
            calendarService.ResetSpareTimeCalculationTime();
            FillData();
        }
        /// <summary>
        /// Passes the tapped slot's start time to the appointment page, so a new appointment can
        /// start at that slot.
        /// </summary>
        void EventTapped(CalendarInlineEvent currentEvent)
        {
            var navParams = new NavigationParameters();
            navParams.Add(Constants.NavigationParamDateTime, currentEvent.StartTime);
            NavigationService.NavigateAsync("AddAppointmentPage", navParams);
        }

        /// <summary>
        /// IsLoading is set at once on the caller's thread, while all other bound properties are
        /// set later on the main thread after the delays below.
        /// </summary>
        void FillData()
        {
            IsLoading = true;
            var appSettings = settingsService.GetSettings();
            var selectedDuration = settingsService.GetSelectedCommonDuration();
            calendarService.GetAndValidateAvailableCalendars().ContinueWith(r =>
            {
                // A failed lookup or calculation only ends the loading state.
                if (r.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                var availableCalendars = r.Result;
                // A calendar counts as usable only when one is selected and it is not marked
                // stale; this uses the settings snapshot read before the async call.
                var isValidCalendarOptionsShown = appSettings.CurrentCalendar != null && !appSettings.CurrentCalendar.IsStale;

                if (isValidCalendarOptionsShown)
                {
                    var dateUntilOptions = settingsService.GetDateUntilOptions();
                    var selectedDateUntilOption = dateUntilOptions[appSettings.SelectedDateUntilOptionIndex];
                    var start = DateTime.Now;

                    calendarService.CalculateSpareTime(start, selectedDateUntilOption.DateUntil).ContinueWith(r1 =>
                    {
                        if (r1.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                        // Keeps only available slots; with a selected duration of 30 minutes, a
                        // 45-minute slot stays and a 20-minute slot is dropped. The query is lazy
                        // and is enumerated again by each later use.
                        var events = r1.Result.Where(e => e.IsAvailable);

                        if (selectedDuration.Minutes.HasValue)
                        {
                            events = events.Where(e => e.Duration.TotalMinutes >= selectedDuration.Minutes.Value);
                        }

                        // The 500 ms wait and the IsActive check mean a result that arrives after
                        // the tab was left does not refill the cleared screen.
                        Task.Delay(500).ContinueWith(t =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (IsActive)
                                {
                                    IsInvalidCalendarOptionsShown = !isValidCalendarOptionsShown;
                                    CurrentCalendar = appSettings.CurrentCalendar;
                                    // CurrentCalendar is non-null in this branch, so Summary can
                                    // be read for the summary text.
                                    SearchOptionsUsed = string.Format(ResourceLoader.Instance.GetString("SEARCH_OPTIONS_USED"),
                                    CurrentCalendar.Summary,
                                    selectedDateUntilOption.DateUntil.ToShortDateString());
                                    IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;
                                    IsValidCalendarOptionsShown = isValidCalendarOptionsShown;
                                    // The calendar starts at the first of the current month, while
                                    // the searched range starts now; if now is the 17th, days 1 to
                                    // 16 fall inside StartDate to EndDate but have no slots.
                                    StartDate = Helpers.GetStartOfMonth(start);
                                    EndDate = selectedDateUntilOption.DateUntil;
                                    Events = CreateMonthEventsList(events);
                                    // Any date in the period that no slot's Day matches is
                                    // disabled; with slots only on the 3rd and the 5th, every
                                    // other date from StartDate to EndDate ends up in
                                    // DisabledDates.
                                    var allDates = Helpers.GetDatesOfPeriod(StartDate, EndDate);
                                    DisabledDates = allDates
                                    .Where(d => !events.Any(e => e.Day == d))
                                    .ToList();
                                    IsLoading = false;
                                }
                            });
                        });
                    });
                }
                else
                {
                    // With no usable calendar the spare-time calculation is skipped; after the
                    // same delay, the invalid-options or stale warning is shown and the slot data
                    // is cleared.
                    Task.Delay(500).ContinueWith(t =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (IsActive)
                            {
                                IsInvalidCalendarOptionsShown = !isValidCalendarOptionsShown;
                                IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;
                                CurrentCalendar = appSettings.CurrentCalendar;
                                SearchOptionsUsed = null;
                                IsValidCalendarOptionsShown = isValidCalendarOptionsShown;
                                IsLoading = false;
                                Events = null;
                                DisabledDates = null;
                            }
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Maps each slot to a blue inline calendar event, using the slot's EventTime text as the
        /// subject.
        /// </summary>
        CalendarEventCollection CreateMonthEventsList(IEnumerable<Event> events)
        {
            CalendarEventCollection eventsCol = new CalendarEventCollection();

            events.ToList().ForEach(e =>
            {
                eventsCol.Add(new CalendarInlineEvent
                {
                    StartTime = e.Start,
                    EndTime = e.End,
                    Subject = e.EventTime,
                    Color = Color.Blue
                });
            });

            return eventsCol;
        }

        /// <summary>
        /// Links Prism tab activation to the navigation hooks; both are called with null
        /// parameters, and that null is passed on to the base class.
        /// </summary>
        void CalendarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsActive))
            {
                if (IsActive) OnNavigatedTo(null);
                else OnNavigatedFrom(null);
            }
        }

        private void GoToConfigurationClicked(object obj)
        {
            NavigationService.NavigateAsync("SettingPage");
        }
        /// <summary>
        /// The localized strings are computed on every get, so raising PropertyChanged makes
        /// bindings read them again from ResourceLoader.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(ConfigurationRequiredString));
            RaisePropertyChanged(nameof(ConfigurationInstructionsString));
            RaisePropertyChanged(nameof(SettingsString));
            RaisePropertyChanged(nameof(StaleCalendarWarningString));
            FillData();
            // Sets the layout direction for the current orientation at once; the handler
            // subscribed below keeps it updated after rotations.
            Orientation = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape
               ? StackOrientation.Horizontal
               : StackOrientation.Vertical;
            // Each subscription made here is removed in OnNavigatedFrom, so repeated activations
            // do not stack duplicate handlers.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
            // Refresh requests are delivered on the UI thread through Prism's
            // ThreadOption.UIThread.
            eventAggregator.GetEvent<RefreshRequestedEvent>().Subscribe(RefreshRequestedEventHandler, ThreadOption.UIThread);
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The clearing is delayed by 500 ms and marshalled to the main thread, like the
            // updates in FillData, and it does not check IsActive.
            Task.Delay(500).ContinueWith(r =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsInvalidCalendarOptionsShown = false;
                    IsLoading = false;
                    SearchOptionsUsed = null;
                    Events = null;
                    DisabledDates = null;
                });
            });
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
            eventAggregator.GetEvent<RefreshRequestedEvent>().Unsubscribe(RefreshRequestedEventHandler);
            base.OnNavigatedFrom(parameters);
        }

        void RefreshRequestedEventHandler()
        {
            // Refresh requests are ignored while the tab is inactive; reactivation calls FillData
            // anyway.
            if (IsActive)
                FillData();
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Landscape gives a horizontal layout, and any other orientation gives a vertical one.
            Orientation = e.DisplayInfo.Orientation == DisplayOrientation.Landscape
                ? StackOrientation.Horizontal
                : StackOrientation.Vertical;
        }

    }
}
