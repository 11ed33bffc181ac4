/*
 * Manages days off, which are dates excluded from work, stored per ExceptionYear in settings and
 * shown in ExclusionDays. OnNavigatedTo resets CurrentDate to today, starts a delayed load of the
 * list and watches IsPastDaysVisible, so toggling it reloads the list. OnNavigatedFrom stops
 * watching and drops the list. Adding a day writes it into its stored year in date order and
 * mirrors it into the shown list, while removing takes it out of both, and each stored change is
 * saved and resets the calendar service's spare time calculation. A date that is already an
 * inclusion in its year is refused, and IsValidationVisible is raised instead.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Configuration
{
    public class DaysOffViewModel : ViewModelBase
    {
        #region Atributes

        private ISettingsService settingsService;
        private ICalendarService calendarService;

        private bool isValidationVisible;
        private bool isCurrentDateModalOpen;
        /// <summary>
        /// When false, the list holds only days from the start of today onward.
        /// </summary>
        private bool isPastDaysVisible = false;

        private DateTime currentDate;

        private bool isLoading = false;
        private ObservableCollection<ExclusionDay> exclusionDays;

        #endregion

        public DaysOffViewModel(INavigationService navigationService, ISettingsService settingsService, ICalendarService calendarService) : base(navigationService)
        {
            this.settingsService = settingsService;
            this.calendarService = calendarService;

            RemoveExclusionDayCommand = new Command<ExclusionDay>(RemoveExclusionDay);
            OpenCurrentDateModalCommand = new Command(() => IsCurrentDateModalOpen = true);
            AddCurrentDateAsDayOffCommand = new Command(AddCurrentDateAsDayOff);
        }

        #region Properties

        public bool IsCurrentDateModalOpen
        {
            get => isCurrentDateModalOpen;
            set => SetProperty(ref isCurrentDateModalOpen, value);
        }

        public bool IsPastDaysVisible
        {
            get => isPastDaysVisible;
            set => SetProperty(ref isPastDaysVisible, value);
        }

        /// <summary>
        /// Evaluated on every read, so it returns the time of that read.
        /// </summary>
        public DateTime MinimumDate => DateTime.Now;

        public bool IsValidationVisible
        { 
            get => isValidationVisible;
            set => SetProperty(ref isValidationVisible, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public DateTime CurrentDate
        {
            get => currentDate;
            set => SetProperty(ref currentDate, value);
        }

        public ObservableCollection<ExclusionDay> ExclusionDays
        {
            get => exclusionDays;
            set => SetProperty(ref exclusionDays, value);
        }
       
        #endregion

        #region Commands

        public Command AddCurrentDateAsDayOffCommand { get; set; }
        public Command OpenCurrentDateModalCommand { get; set; }
        public Command<ExclusionDay> RemoveExclusionDayCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The day is removed from the shown list first. The stored removal needs the day's year in
        /// ExceptionYears, otherwise First throws, and nothing is saved when ExceptionYears is
        /// null.
        /// </summary>
        private void RemoveExclusionDay(ExclusionDay selectedDay)
        {
            ExclusionDays.Remove(selectedDay);

            var settings = settingsService.GetSettings();

            if (settings.ExceptionYears != null)
            {
                settings.ExceptionYears.First(y => y.Year == selectedDay.Year).Exclusions.Remove(selectedDay);

                settingsService.SaveSettings();
                calendarService.ResetSpareTimeCalculationTime();
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {            
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Today by default
            CurrentDate = DateTime.Now;

            FillExclusions();
            PropertyChanged += DaysOffViewModel_PropertyChanged;

            base.OnNavigatedTo(parameters);
        }

        private void FillExclusions()
        {
            IsLoading = true;

            // The list is built after a one-second delay on the main thread, where days are also
            // added and removed. IsLoading stays true until the end.
            Task.Delay(1000).ContinueWith((r) => Device.BeginInvokeOnMainThread(() =>
            { 
                var settings = settingsService.GetSettings();

                if (settings.ExceptionYears != null)
                {
                    // Years without exclusions are skipped. With past days hidden, only years
                    // holding a day on or after the start of today remain, and from those only
                    // such days are taken. Example: on day 10 of a month with days off on days 1
                    // and 15, only day 15 is listed, while showing past days lists both.
                    var years = settings.ExceptionYears
                    .Where(y => y.Exclusions != null
                             && y.Exclusions.Any());

                    var startOfToday = Helpers.GetStartOfDay(DateTime.Now);
                    if (!isPastDaysVisible)
                    {
                        years = years.Where(y =>
                                    y.Exclusions.Any(e => e.Date >= startOfToday)
                                );
                    }

                    if (years != null)
                    {
                        // Days follow the stored order of years and of exclusions within each
                        // year, which AddCurrentDateAsDayOff keeps ascending.
                        var days = new List<ExclusionDay>();

                        if (!isPastDaysVisible)
                        {
                            years.ToList().ForEach(y => days.AddRange(y.Exclusions.Where(ex => ex.Date >= startOfToday)));
                        }
                        else
                        {
                            years.ToList().ForEach(y => days.AddRange(y.Exclusions));
                        }

                        // Must be on the main thread!
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ExclusionDays = new ObservableCollection<ExclusionDay>(days);
                        });
                    }
                }

                // IsLoading is cleared even when ExceptionYears is null and no list is built.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoading = false;
                });
            }));
        }

        public void AddCurrentDateAsDayOff()
        {
            // Comparing whole days is done on the start of CurrentDate's day, which also matches
            // how exclusions are stored.
            var dayToExclude = Helpers.GetStartOfDay(CurrentDate);

            // Nothing to do with days in past
            var today = Helpers.GetStartOfDay(DateTime.Now);
            // Days before today are ignored without any feedback.
            if (dayToExclude < today) return;

            var settings = settingsService.GetSettings();

            if (settings.ExceptionYears == null)
                settings.ExceptionYears = new List<ExceptionYear>();

            // A missing year is created and inserted before the nearest later year, keeping
            // ExceptionYears ascending. Example: with years Y and Y+2 stored, a new Y+1 goes to
            // Y+2's index 1.
            var year = settings.ExceptionYears.FirstOrDefault(y => y.Year == CurrentDate.Year);

            if (year == null)
            {
                year = new ExceptionYear() { Year = CurrentDate.Year };

                var nextEx = settings.ExceptionYears.Where(y => y.Year > CurrentDate.Year).OrderBy(y => y.Year).FirstOrDefault();
                if (nextEx == null)
                    settings.ExceptionYears.Add(year);
                else
                {
                    var indexToInsert = settings.ExceptionYears.IndexOf(nextEx);
                    settings.ExceptionYears.Insert(indexToInsert, year);
                }
            }
           
            if (year.Exclusions == null)
                year.Exclusions = new List<ExclusionDay>();

            // A date listed as an inclusion for this year cannot also be a day off. In that case
            // only the validation flag is raised and nothing is stored.
            if (year.Inclusions != null && year.Inclusions.Any(y => y.Date == dayToExclude))
            {
                IsValidationVisible = true;                
            } else
            {
                IsValidationVisible = false;

                // The same instance goes into settings and into the shown list. Settings are saved
                // and the spare time calculation is reset only when the date was not already
                // stored.
                var exclusionDay = new ExclusionDay() { Date = dayToExclude };

                // Add in settings
                if (!year.Exclusions.Any(ex => ex.Date == dayToExclude))
                {
                    // The day is inserted before the earliest later day. Example: with days 5 and
                    // 20 stored, adding day 12 finds day 20 at index 1 and inserts there, giving
                    // 5, 12, 20.
                    var nextEx = year.Exclusions.Where(ex => ex.Date > dayToExclude).OrderBy(ex => ex.Date).FirstOrDefault();
                    if (nextEx == null)
                        year.Exclusions.Add(exclusionDay);
                    else
                    {
                        var indexToInsert = year.Exclusions.IndexOf(nextEx);
                        year.Exclusions.Insert(indexToInsert, exclusionDay);
                    }

                    settingsService.SaveSettings();
                    calendarService.ResetSpareTimeCalculationTime();
                }

                /// maintain cache list
                if (ExclusionDays == null)
                    ExclusionDays = new ObservableCollection<ExclusionDay>();

                // The shown list gets the same sorted insert and skips duplicates by date. It may
                // be null after OnNavigatedFrom or before the delayed load finishes.
                if (!ExclusionDays.Any(ex => ex.Date == dayToExclude))
                {
                    var nextEx = ExclusionDays.Where(ex => ex.Date > dayToExclude).OrderBy(ex => ex.Date).FirstOrDefault();
                    if (nextEx == null)
                        ExclusionDays.Add(exclusionDay);
                    else
                    {
                        var indexToInsert = ExclusionDays.IndexOf(nextEx);
                        ExclusionDays.Insert(indexToInsert, exclusionDay);
                    }
                }
            }
        }

        /// <summary>
        /// Because ExclusionDays is dropped here, the next visit shows nothing until FillExclusions
        /// rebuilds it.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            PropertyChanged -= DaysOffViewModel_PropertyChanged;

            ExclusionDays = null;
        }

        private void DaysOffViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toggling past days rebuilds the list with the new filter, again after the one-second
            // delay.
            if (e.PropertyName == nameof(IsPastDaysVisible))
            {
                FillExclusions();
            }
        }

        #endregion

    }
}
