/*
 * Shows the working week from the settings with localized labels, and a tap on a day opens the
 * working-hours page for it. Initialize copies settings.WeekDays into a new list and sets each
 * Label by looking up the day's Value as a resource key. The list is new but its WeekDay objects
 * are the ones held by the settings, so the labels are written onto those objects too.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Prism.Navigation;
using Prism.Services;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ResourceLoader = PrinoTra.Resx.ResourceLoader;

namespace PrinoTra.ViewModels.Configuration
{
    [Preserve(AllMembers = true), DataContract]
    public class WorkingPlanViewModel : ViewModelBase
    {
        public Command<WeekDay> ItemTappedCommand { get; set; }
        private ISettingsService settingsService;
        private ICalendarService calendarService;
        private List<WeekDay> weekDays;

        public WorkingPlanViewModel(
            INavigationService navigationService,
            ISettingsService settingsService
            ) : base(navigationService)
        {
            this.settingsService = settingsService;
            ItemTappedCommand = new Command<WeekDay>(ItemSelected);
        }

        public List<WeekDay> WeekDays { get => weekDays; set => SetProperty(ref weekDays, value); }

        private void ItemSelected(WeekDay selectedWeekDay)
        {
            // A null tap or a list that has not been loaded yet is ignored.
            if (selectedWeekDay == null)
                return;
            if (WeekDays == null)
                return;
            NavigationParameters navigationParameters = new NavigationParameters();
            // The page receives the day's Value, the same key used for its label, not the WeekDay
            // object.
            navigationParameters.Add(Constants.NavigationParamWeekDay, selectedWeekDay.Value);
            NavigationService.NavigateAsync("DayWorkingHoursPage", navigationParameters);
        }
        public override void Initialize(INavigationParameters parameters)
        {
            Settings settings = settingsService.GetSettings();
            List<WeekDay> days = new List<WeekDay>(settings.WeekDays);
            days.ForEach(wd => wd.Label = ResourceLoader.Instance.GetString(wd.Value));
            // Assigned through the property so the bound view is notified once with the fully
            // labelled list.
            WeekDays = new List<WeekDay>(days);
            base.Initialize(parameters);
        }
    }
}
