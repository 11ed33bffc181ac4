/*
 * Backs a page for creating a calendar appointment at a date and time received through navigation.
 * OnNavigatedTo reads the current calendar and a default duration from the settings service and
 * fills the bindable Date, Time and Duration properties. The user then edits these and enters
 * Summary and Description. The command builds the start and end times from the stored day and the
 * bound Time, and asks the calendar service to create the event. On success it shows a message and
 * navigates back; the task continuations marshal alerts and property changes onto the main thread.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Add
{
    /// <summary>
    /// ViewModel of AddAppointmentView
    /// </summary>
    public class AddAppointmentViewModel : ViewModelBase
    {
        /// <summary>
        /// Date and time taken from navigation; saving uses only its year, month and day, because
        /// the time of day comes from the bound Time property.
        /// </summary>
        private DateTime start;
        /// <summary>
        /// Display text for the day, set from start and never parsed back.
        /// </summary>
        private string date;
        private TimeSpan time;
        private int duration;
        private string summary;
        private string description;
        private bool isLoading;
        /// <summary>
        /// Calendar read from settings on navigation. Its Id targets the create call and its
        /// Summary appears in the success message, so it is null until OnNavigatedTo has run.
        /// </summary>
        private Models.Calendar currentCalendar;
        private readonly ICalendarService calendarService;
        private readonly ISettingsService settingsService;
        private readonly IMessageService messageService;

        public Command AddAppointmentCommand { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AddAppointmentViewModel(INavigationService navigationService, ICalendarService calendarService, ISettingsService settingsService, IMessageService messageService) : base(navigationService)
        {
            this.calendarService = calendarService;
            this.settingsService = settingsService;
            this.messageService = messageService;
            AddAppointmentCommand = new Command(AddAppointment);
        }

        /// <summary>
        /// Date
        /// </summary>
        public string Date
        {
            get => date;
            set => SetProperty(ref date, value);
        }

        /// <summary>
        /// Time
        /// </summary>
        public TimeSpan Time
        {
            get => time;
            set => SetProperty(ref time, value);
        }

        /// <summary>
        /// Duration
        /// </summary>
        public int Duration
        {
            get => duration;
            set => SetProperty(ref duration, value);
        }

        /// <summary>
        /// Summary
        /// </summary>
        public string Summary
        {
            get => summary;
            set => SetProperty(ref summary, value);
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        /// <summary>
        /// IsLoading
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var settings = settingsService.GetSettings();
            currentCalendar = settings.CurrentCalendar;
            // The parameter must be present and hold a DateTime, or the cast throws.
            start = (DateTime) parameters[Constants.NavigationParamDateTime];
            Date = start.ToLongDateString();
            Time = start.TimeOfDay;
            var commonDuration = settingsService.GetSelectedCommonDuration();
            // A selected common duration without minutes falls back to the constant default.
            if (commonDuration.Minutes.HasValue)
                Duration = commonDuration.Minutes.Value;
            else
                Duration = Constants.DefaultAppointmentDuration;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Add appointment
        /// </summary>
        private void AddAppointment()
        {
            // An empty or whitespace summary makes the command return without any message or
            // loading state.
            if (string.IsNullOrWhiteSpace(Summary)) return;
            // Seconds are dropped, so a Time of 09:30:45 gives 09:30:00 on the stored day; with a
            // Duration of 45 the end is 10:15.
            var start = new DateTime(this.start.Year, this.start.Month, this.start.Day, Time.Hours, Time.Minutes, 0);
            var end = start.AddMinutes(Duration);
            IsLoading = true;
            // A failed create shows its error and stays on the page; otherwise the reset, message
            // and navigation follow.
            calendarService.CreateAppointment(start, end, Summary, Description, currentCalendar.Id)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            messageService.LongAlert(t.Exception.GetBaseException().Message);
                            IsLoading = false;
                        });
                        return;
                    }
                    // Reached only when the create did not fault, and it runs before the success
                    // alert is queued.
                    calendarService.ResetSpareTimeCalculationTime();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        messageService.LongAlert(string.Format(
                            ResourceLoader.Instance.GetString("APPOINTMENT_CREATED"),
                            currentCalendar.Summary));
                        IsLoading = false;
                    });
                    // Going back is delayed 500 ms after the success alert is queued, and
                    // GoBackAsync is then dispatched to the main thread.
                    Task.Delay(500).ContinueWith(r =>
                    {
                        Device.BeginInvokeOnMainThread(() => NavigationService.GoBackAsync());
                    });
                });
        }
    }
}
