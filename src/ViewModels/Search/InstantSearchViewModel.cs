/*
 * Finds the nearest free time slot in the calendar chosen in settings and shows one of three
 * outcomes: the slot, a prompt to configure, or a stale-calendar warning. FillData reads the
 * settings, validates calendars, computes spare time up to the chosen end date, filters by the
 * selected duration and writes the first match into bound properties on the main thread. A change
 * of IsActive is routed to OnNavigatedTo or OnNavigatedFrom. These either load data and subscribe
 * to orientation and refresh events, or clear the screen and unsubscribe. Every screen update
 * waits 500 ms and is dropped if the view model is no longer active by then.
 */
using Prism.Events;
using Prism.Navigation;
using System;
using PrinoTra.Services;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.Linq;
using PrinoTra.Models;
using PrinoTra.Resx;
using System.ComponentModel;
using System.Threading.Tasks;
using PrinoTra.PubSubEvents;

namespace PrinoTra.ViewModels.Search
{
    /// <summary>
    /// Keeps every member through linking, since bindings and dependency injection reach them by
    /// reflection.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class InstantSearchViewModel : ViewModelBase, Prism.IActiveAware
    {
        #region Fields

        /// <summary>
        /// These three flags pick the panel the view shows; FillData sets them together and
        /// OnNavigatedFrom clears them.
        /// </summary>
        private bool isInvalidCalendarOptionsShown;
        private bool isValidCalendarOptionsShown;
        private bool isStaleCalendarWarningShown;
        /// <summary>
        /// Icon file names are assigned once in the constructor and are not changed elsewhere in
        /// this class.
        /// </summary>
        private string timeSlotFoundIcon;
        private string timeSlotNotFoundIcon;
        private string configurationRequiredIcon;

        private bool isLoading;
        private bool isActive;
        /// <summary>
        /// Calendar copied from settings on the last load; null after navigating away.
        /// </summary>
        private Models.Calendar currentCalendar;
        /// <summary>
        /// First free event long enough for the selected duration; null when none was found or
        /// after a reset.
        /// </summary>
        private Event closestAvailability;
        /// <summary>
        /// Localized summary of calendar and end date; null when the calendar options are invalid.
        /// </summary>
        private string searchOptionsUsed;

        ISettingsService settingsService;
        ICalendarService calendarService;
        IHelperService helperService;
        readonly IEventAggregator eventAggregator;
        private StackOrientation orientation;
        #endregion


        #region Implementation of IActiveAware


        /// <summary>
        /// Declared for Prism.IActiveAware; activation handling here goes through PropertyChanged
        /// on IsActive instead.
        /// </summary>
        public event EventHandler IsActiveChanged;

        #endregion



        #region Constructors

        public InstantSearchViewModel(IEventAggregator eventAggregator, INavigationService navigationService,
            ISettingsService settingsService, ICalendarService calendarService, IHelperService helperService) : base(navigationService)
        {
            TimeSlotFoundIcon = "Success.svg";
            TimeSlotNotFoundIcon = "Failure.svg";
            ConfigurationRequiredIcon = "Warning.svg";

            Title = ResourceLoader.Instance.GetString("INSTANT_SEARCH");

            GoToConfigurationCommand = new Command(GoToConfigurationClicked);
            GoToAddApointmentCommand = new Command(GoToAddAppointmentClicked);
            RefreshCommand = new Command(Refresh);

            this.settingsService = settingsService;
            this.calendarService = calendarService;
            this.helperService = helperService;
            this.eventAggregator = eventAggregator;

            // The handler is attached only after 500 ms on a background continuation, so IsActive
            // changes in that first half second do not trigger a load or a reset.
            Task.Delay(500).ContinueWith((r) =>
            {
                this.PropertyChanged += InstantSearchViewModel_PropertyChanged;
            });
        }

        #endregion

        #region Properties
        public Command GoToConfigurationCommand { get; set; }
        public Command GoToAddApointmentCommand { get; set; }
        public Command RefreshCommand { get; set; }

        /// <summary>
        /// Each getter reads the resource on every call; OnNavigatedTo raises change notifications
        /// so bound text is re-read whenever the screen becomes active.
        /// </summary>
        public string ConfigurationRequiredString => ResourceLoader.Instance.GetString("CONFIGURATION_REQUIRED");
        public string ConfigurationInstructionsString => ResourceLoader.Instance.GetString("CONFIGURATION_INSTRUCTIONS");
        public string SettingsString => ResourceLoader.Instance.GetString("SETTINGS");
        public string StaleCalendarWarningString => ResourceLoader.Instance.GetString("STALE_CALENDAR_WARNING");
        public string TimeSlotFoundString => ResourceLoader.Instance.GetString("TIME_SLOT_FOUND");
        public string CreateAppointmentString => ResourceLoader.Instance.GetString("CREATE_APPOINTMENT");
        public string ExtensiveSearchString => ResourceLoader.Instance.GetString("EXTENSIVE_SEARCH");
        public string TimeSlotNotFoundString => ResourceLoader.Instance.GetString("TIME_SLOT_ΝΟΤ_FOUND");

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

        public Event ClosestAvailability
        {
            get => closestAvailability;
            set
            {
                // The four derived properties are computed from this field, so they must be
                // re-raised or the view keeps stale values.
                SetProperty(ref closestAvailability, value);
                RaisePropertyChanged(nameof(AvailabilityFound));
                RaisePropertyChanged(nameof(AvailabilityNotFound));
                RaisePropertyChanged(nameof(AvailabilityInfoDay));
                RaisePropertyChanged(nameof(AvailabilityInfoTime));
            }
        }

        /// <summary>
        /// Empty strings keep bound labels blank when no slot is known.
        /// </summary>
        public string AvailabilityInfoDay => ClosestAvailability == null ? "" : ClosestAvailability.EventDate;
        public string AvailabilityInfoTime => ClosestAvailability == null ? "" : ClosestAvailability.EventTime;

        /// <summary>
        /// Both read the field directly, so exactly one of the pair is true at any time.
        /// </summary>
        public bool AvailabilityFound => closestAvailability != null;
        public bool AvailabilityNotFound => closestAvailability == null;


        public bool IsStaleCalendarWarningShown
        {
            get => isStaleCalendarWarningShown;
            set => SetProperty(ref isStaleCalendarWarningShown, value);
        }

        public bool IsValidCalendarOptionsShown
        {
            get => isValidCalendarOptionsShown;
            set => SetProperty(ref isValidCalendarOptionsShown, value);
        }

        public bool IsInvalidCalendarOptionsShown
        {
            get => isInvalidCalendarOptionsShown;
            set => SetProperty(ref isInvalidCalendarOptionsShown, value);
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


        public string TimeSlotFoundIcon
        {
            get => timeSlotFoundIcon;
            set => SetProperty(ref timeSlotFoundIcon, value);
        }

        public string TimeSlotNotFoundIcon
        {
            get => timeSlotNotFoundIcon;
            set => SetProperty(ref timeSlotNotFoundIcon, value);
        }

        public string ConfigurationRequiredIcon
        {
            get => configurationRequiredIcon;
            set => SetProperty(ref configurationRequiredIcon, value);
        }

        #endregion

        /// <summary>
        /// Changes are caught by InstantSearchViewModel_PropertyChanged, which turns them into a
        /// load or a reset.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        /// <summary>
        /// Same as a plain FillData apart from first calling the calendar service's reset.
        /// </summary>
        private void Refresh()
        {
            calendarService.ResetSpareTimeCalculationTime();
            FillData();
        }

        /// <summary>
        /// Sets IsLoading, then chains two service tasks and a delayed main-thread update; each
        /// failure path only clears IsLoading and leaves the panels as they were.
        /// </summary>
        private void FillData()
        {
            IsLoading = true;

            // Settings and duration are read once before the async chain, so the whole load works
            // from one snapshot.
            Models.Settings appSettings = settingsService.GetSettings();
            Models.CommonDuration selectedDuration = settingsService.GetSelectedCommonDuration();

            calendarService.GetAndValidateAvailableCalendars().ContinueWith((r) =>
            {
                // A failed lookup or calculation only ends the loading state.
                if (r.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                List<Models.Calendar> availableCalendars = r.Result;

                // Valid only when a calendar is selected and not stale; a null calendar or a stale
                // one both take the else branch.
                var _isValidCalendarOptionsShown = appSettings.CurrentCalendar != null && !appSettings.CurrentCalendar.IsStale;

                if (_isValidCalendarOptionsShown)
                {
                    var dateUntilOptions = settingsService.GetDateUntilOptions();
                    // The end-date option is picked by the index stored in settings.
                    var selectedDateUntilOption = dateUntilOptions[appSettings.SelectedDateUntilOptionIndex];
                    calendarService.CalculateSpareTime(DateTime.Now, selectedDateUntilOption.DateUntil).ContinueWith((r1) =>
                    {
                        if (r1.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                        // Keeps available events, then, when a minute count is set, only those at
                        // least that long: with 30 a 45-minute slot stays and a 20-minute one is
                        // dropped; with no value any length passes.
                        var events = r1.Result.Where(e => e.IsAvailable);
                        if (selectedDuration.Minutes.HasValue)
                            events = events.Where(e => e.Duration.TotalMinutes >= selectedDuration.Minutes.Value);
                            
                        // The query stays lazy until FirstOrDefault runs on the main thread; the
                        // delay plus the IsActive check discards results that arrive after the
                        // user has left.
                        Task.Delay(500).ContinueWith((t) =>
                        {
                            if (IsActive)
                            {
                                // Bound properties are set on the main thread because the view
                                // listens to their change events.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    IsInvalidCalendarOptionsShown = !_isValidCalendarOptionsShown;

                                    // Always false in this branch, since a valid calendar is by
                                    // definition not stale.
                                    IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;

                                    CurrentCalendar = appSettings.CurrentCalendar;
                                    // CurrentCalendar cannot be null here because this branch
                                    // requires a selected calendar.
                                    SearchOptionsUsed = string.Format(ResourceLoader.Instance.GetString("SEARCH_OPTIONS_USED"), CurrentCalendar.Summary, selectedDateUntilOption.DateUntil.ToShortDateString());

                                    // Takes the first match in the order the service returned;
                                    // null switches the view to the not-found panel.
                                    ClosestAvailability = events.FirstOrDefault();
                                    // Shown after the result and summary are set, so the panel
                                    // appears with its data already filled.
                                    IsValidCalendarOptionsShown = _isValidCalendarOptionsShown;

                                    IsLoading = false;
                                });
                            }
                        });
                    });
                }
                else
                {
                    // No spare time is computed when options are invalid; only the panels are
                    // updated after the same delay and activity check.
                    Task.Delay(500).ContinueWith((t) =>
                    {
                        if (IsActive)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsInvalidCalendarOptionsShown = !_isValidCalendarOptionsShown;

                                // True when a calendar is chosen but stale, false when none is
                                // chosen, letting the view tell a stale calendar from a missing
                                // one.
                                IsStaleCalendarWarningShown = appSettings.CurrentCalendar != null && appSettings.CurrentCalendar.IsStale;

                                CurrentCalendar = appSettings.CurrentCalendar;
                                SearchOptionsUsed = null;

                                ClosestAvailability = null;

                                IsValidCalendarOptionsShown = _isValidCalendarOptionsShown;
                                IsLoading = false;
                            });
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Lets activation work like navigation: becoming active runs OnNavigatedTo(null), becoming
        /// inactive runs OnNavigatedFrom(null).
        /// </summary>
        private void InstantSearchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsActive))
            {
                if (IsActive)
                    OnNavigatedTo(null);
                else
                    OnNavigatedFrom(null);
            }
        }

        private void GoToConfigurationClicked(object obj)
        {
            NavigationService.NavigateAsync("SettingPage");
        }

        private void GoToAddAppointmentClicked(object obj)
        {
            var navigationParameters = new NavigationParameters();
            // Passes the start of the found slot under Constants.NavigationParamDateTime so the
            // appointment page can prefill it.
            navigationParameters.Add(Constants.NavigationParamDateTime, ClosestAvailability.Start);
            NavigationService.NavigateAsync("AddAppointmentPage", navigationParameters);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
        }

        /// <summary>
        /// Re-raises the localized strings and derived day and time, starts a load, then sets
        /// orientation and subscriptions.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(ConfigurationRequiredString));
            RaisePropertyChanged(nameof(ConfigurationInstructionsString));
            RaisePropertyChanged(nameof(SettingsString));
            RaisePropertyChanged(nameof(StaleCalendarWarningString));
            RaisePropertyChanged(nameof(TimeSlotFoundString));
            RaisePropertyChanged(nameof(CreateAppointmentString));
            RaisePropertyChanged(nameof(ExtensiveSearchString));
            RaisePropertyChanged(nameof(TimeSlotNotFoundString));


            RaisePropertyChanged(nameof(AvailabilityInfoDay));
            RaisePropertyChanged(nameof(AvailabilityInfoTime));


            FillData();

            // Landscape maps to a horizontal stack, every other orientation to vertical.
            Orientation = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape ? StackOrientation.Horizontal : StackOrientation.Vertical;
            // Paired with the removal in OnNavigatedFrom so the handler only runs while the screen
            // is active.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;

            // ThreadOption.UIThread makes the handler run on the UI thread, so FillData starts
            // there.
            eventAggregator.GetEvent<RefreshRequestedEvent>().Subscribe(RefreshRequestedEventHandler, ThreadOption.UIThread);

            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The visible state is cleared after 500 ms on the main thread, while the
            // unsubscriptions below happen at once.
            Task.Delay(500).ContinueWith((r) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // reset page data on navigating away.
                    IsInvalidCalendarOptionsShown = false;
                    IsValidCalendarOptionsShown = false;
                    IsStaleCalendarWarningShown = false;
                    CurrentCalendar = null;
                    ClosestAvailability = null;
                    IsLoading = false;
                    SearchOptionsUsed = null;
                });
            });

            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;

            eventAggregator.GetEvent<RefreshRequestedEvent>().Unsubscribe(RefreshRequestedEventHandler);

            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Refresh requests arriving while inactive are ignored; the next activation loads fresh
        /// data anyway.
        /// </summary>
        private void RefreshRequestedEventHandler()
        {
            if (IsActive)
                FillData();
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Keeps the layout direction in step with device rotation using the same
            // landscape-to-horizontal rule as OnNavigatedTo.
            Orientation = e.DisplayInfo.Orientation == DisplayOrientation.Landscape ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }
    }
}
