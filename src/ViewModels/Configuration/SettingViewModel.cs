/*
 * Backs the settings menu. Each navigation command opens one settings subpage by its page name,
 * and the reset command asks for confirmation before clearing all settings. Every time the page
 * appears, it checks whether the settings hold a current calendar and exposes the result as
 * IsNoCalendarSelected.
 */
using System.Text;
using Prism.Navigation;
using Prism.Services;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ResourceLoader = PrinoTra.Resx.ResourceLoader;

namespace PrinoTra.ViewModels.Configuration
{
    [Preserve(AllMembers = true)]
    public class SettingViewModel : ViewModelBase
    {
        public Command GoToCalendarSelectionCommand { get; set; }
        public Command ResetSettingsCommand { get; set; }
        public Command WorkingPlanCommand { get; set; }
        public Command DaysOffCommand { get; set; }
        public Command OvertimeCommand { get; set; }
        public Command CommonAppointmentDurationsCommand { get; set; }
        public Command LanguagesCommand { get; set; }

        /// <summary>
        /// Recomputed in OnNavigatedTo, so it reflects a calendar picked on the calendar selection
        /// page once the user comes back.
        /// </summary>
        private bool isNoCalendarSelected;
        public bool IsNoCalendarSelected { get => isNoCalendarSelected; set => SetProperty(ref isNoCalendarSelected, value); }
        private IPageDialogService dialogService;
        private ISettingsService settingsService;
        private ICalendarService calendarService;
        public SettingViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            ISettingsService settingsService,
            ICalendarService calendarService)
            : base(navigationService)
        {
            this.dialogService = dialogService;
            this.settingsService = settingsService;
            this.calendarService = calendarService;
            GoToCalendarSelectionCommand = new Command(GoToCalendarSelectionClicked);
            ResetSettingsCommand = new Command(ResetSettingsClicked);
            WorkingPlanCommand = new Command(WorkingPlanClicked);
            DaysOffCommand = new Command(DaysOffClicked);
            OvertimeCommand = new Command(OvertimeClicked);
            CommonAppointmentDurationsCommand = new Command(CommonAppointmentDurationsClicked);
            LanguagesCommand = new Command(LanguagesClicked);
        }
        private void GoToCalendarSelectionClicked(object obj)
        {
            NavigationService.NavigateAsync("CalendarSelectionPage");
        }

        /// <summary>
        /// Flow: a localized yes/no alert, then on yes a spare-time reset, clearing of the
        /// settings, and a return to the root page after clearing completes.
        /// </summary>
        private void ResetSettingsClicked(object obj)
        {
            dialogService
                .DisplayAlertAsync(
                ResourceLoader.Instance.GetString("RESET_SETTINGS_QUESTION"),
                ResourceLoader.Instance.GetString("RESET_SETTINGS_CONFIRM"),
                ResourceLoader.Instance.GetString("YES"),
                ResourceLoader.Instance.GetString("NO"))
                .ContinueWith(r =>
                {
                    // True only when the accept button, labelled YES, was chosen; on NO nothing is
                    // reset.
                    if (r.Result)
                    {
                        calendarService.ResetSpareTimeCalculationTime();
                        // Navigation is chained on the clearing task so the root page does not
                        // open before the settings are cleared.
                        settingsService.ClearSettings().ContinueWith(r2 =>
                        {
                            // Task continuations can run off the UI thread, so the navigation is
                            // posted to the main thread.
                            Device.BeginInvokeOnMainThread(() => NavigationService.GoBackToRootAsync());
                        });
                    }
                });
        }

        private void WorkingPlanClicked()
        {
            NavigationService.NavigateAsync("WorkingPlanPage");
        }

        private void DaysOffClicked()
        {
            NavigationService.NavigateAsync("DaysOffPage");
        }

        public void OvertimeClicked()
        {
            NavigationService.NavigateAsync("OvertimePage");
        }

        public void CommonAppointmentDurationsClicked()
        {
            NavigationService.NavigateAsync("CommonAppointmentDurationsPage");
        }

        public void LanguagesClicked()
        {
            NavigationService.NavigateAsync("LanguageSelectionPage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Models.Settings settings = settingsService.GetSettings();
            // A null CurrentCalendar in the settings means no calendar is selected yet.
            IsNoCalendarSelected = settings.CurrentCalendar == null;
            base.OnNavigatedTo(parameters);
        }

    }
}
