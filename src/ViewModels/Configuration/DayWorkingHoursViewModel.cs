/*
 * Edits the work periods of one day, chosen by which navigation parameter Initialize receives:
 * either a week day from settings or a single inclusion date inside an exception year. Initialize
 * loads the day and its WorkHours, then OnNavigatedTo subscribes to property and collection
 * changes, and OnNavigatedFrom detaches both handlers. While subscribed, each add or remove in
 * WorkHours and each property change saves settings and resets the calendar service's spare time
 * calculation. Toggling IsExclusion either clears the periods or adds one default period.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Configuration
{
    public class DayWorkingHoursViewModel : ViewModelBase
    {
        #region Atributes

        private ISettingsService settingsService;
        private ICalendarService calendarService;

        private bool isExclusion;
        private bool isShowExclusion;

        /// <summary>
        /// The week day being edited. It stays null for inclusion dates, so IsExclusion is then
        /// never written back to settings.
        /// </summary>
        private WeekDay weekDay;

        private ObservableCollection<WorkPeriod> workHours;

        #endregion

        #region Constructor

        public DayWorkingHoursViewModel(INavigationService navigationService, ISettingsService settingsService, ICalendarService calendarService) : base(navigationService)
        {
            this.settingsService = settingsService;
            this.calendarService = calendarService;
        }

        #endregion

        #region Properties

        public bool IsShowExclusion
        {
            get => isShowExclusion;
            set => SetProperty(ref isShowExclusion, value);
        }

        public bool IsExclusion
        {
            get => isExclusion;
            set => SetProperty(ref isExclusion, value);
        }

        public ObservableCollection<WorkPeriod> WorkHours
        {
            get => workHours;
            set => SetProperty(ref workHours, value);
        }

        /// <summary>
        /// Removing a period raises a collection change, which saves through
        /// WorkHours_CollectionChanged.
        /// </summary>
        public Command<WorkPeriod> RemovePeriod
        {
            get
            {
                return new Command<WorkPeriod>((p) =>
                {
                    WorkHours.Remove(p);
                });
            }
        }

        #endregion

        #region Methods

        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters == null)
                NavigationService.GoBackAsync();

            // Week day branch: labels are refreshed from resources using each day's Value as key.
            // The day whose Value equals the parameter is selected, and First throws if none
            // matches.
            if (parameters.ContainsKey(Constants.NavigationParamWeekDay))
            {
                IsShowExclusion = true;
                string day = (string)parameters[Constants.NavigationParamWeekDay];
                
                var settings = settingsService.GetSettings();
                var weekDays = settings.WeekDays;

                weekDays.ForEach(wd => wd.Label = ResourceLoader.Instance.GetString(wd.Value));

                weekDay = weekDays.First(wd => wd.Value == day);
                Title = weekDay.Label;
                IsExclusion = weekDay.IsExclusion;
                WorkHours = weekDay.WorkHours;
            }
            else if (parameters.ContainsKey(Constants.NavigationParamInclusionDay))
            {
                IsShowExclusion = false;
                IsExclusion = false;
                weekDay = null;

                // Inclusion branch: the exception year of the date must exist, and so must an
                // inclusion at the date's start of day, or First throws.
                DateTime day = (DateTime)parameters[Constants.NavigationParamInclusionDay];
                var year = day.Year;

                var settings = settingsService.GetSettings();
                var yearException = settings.ExceptionYears.First(y => y.Year == year);
                var inclusion = yearException.Inclusions.First(i => i.Date == Helpers.GetStartOfDay(day));

                Title = day.ToLongDateString();
                WorkHours = inclusion.WorkHours;
            }

            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Prism runs Initialize before this method, so setting Title, IsExclusion and
            // WorkHours during loading happens before these handlers are attached and triggers no
            // save.
            PropertyChanged += DayWorkingHoursViewModel_PropertyChanged;
            WorkHours.CollectionChanged += WorkHours_CollectionChanged;

            base.OnNavigatedTo(parameters);
        }

        private void WorkHours_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            settingsService.SaveSettings();
            calendarService.ResetSpareTimeCalculationTime();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            PropertyChanged -= DayWorkingHoursViewModel_PropertyChanged;
            WorkHours.CollectionChanged -= WorkHours_CollectionChanged;
        }

        private void DayWorkingHoursViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsExclusion))
            {
                // The collection handler is detached while Clear or Add runs, so these changes do
                // not save on their own. A single save follows below.
                WorkHours.CollectionChanged -= WorkHours_CollectionChanged;

                // Marking the day off removes all its periods. Clearing the flag adds one default
                // period built from the current time.
                if (IsExclusion)
                {
                    WorkHours.Clear();
                }
                else
                {
                    WorkHours.Add(Helpers.CreateDefaultWorkPeriod(DateTime.Now));
                }

                WorkHours.CollectionChanged += WorkHours_CollectionChanged;
            }

            if (weekDay != null) {
                weekDay.IsExclusion = IsExclusion;
            }

            // This runs for any property change while subscribed, not only for IsExclusion.
            settingsService.SaveSettings();
            calendarService.ResetSpareTimeCalculationTime();
        }

        #endregion
    }
}
