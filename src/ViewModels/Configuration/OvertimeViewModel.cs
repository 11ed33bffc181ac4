/*
 * Manages the extra working days kept per year inside the settings: the user can add the selected
 * date, remove a day, or open a day's working-hours page. Adding a date inserts it in date order
 * into that year's Inclusions in the settings, creating and ordering the ExceptionYear first if
 * needed, and also into the bound InclusionDays collection. It then saves the settings and resets
 * the spare-time calculation. Each time the page is shown, CurrentDate is set to yesterday and the
 * list is rebuilt after a delay. A PropertyChanged handler rebuilds the list again whenever
 * IsPastDaysVisible changes; leaving the page detaches that handler and clears the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using PrinoTra.Models;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ViewModels.Configuration
{
    public class OvertimeViewModel : ViewModelBase
    {
        private ISettingsService settingsService;
        private ICalendarService calendarService;
        private bool isValidationVisible;
        private bool isCurrentDateModalOpen;
        public bool IsCurrentDateModalOpen { get => isCurrentDateModalOpen; set => SetProperty(ref isCurrentDateModalOpen, value); }
        private bool isPastDaysVisible = false;
        public bool IsPastDaysVisible { get => isPastDaysVisible; set => SetProperty(ref isPastDaysVisible, value); }
        private bool isLoading = false;
        private DateTime currentDate;
        private ObservableCollection<InclusionDay> inclusionDays;

        /// <summary>
        /// Computed on every read: the current moment minus one day, time of day included, so it
        /// moves while the page stays open.
        /// </summary>
        public DateTime MinimumDate { get => DateTime.Now.AddDays(-1); }
        public bool IsValidationVisible { get => isValidationVisible; set => SetProperty(ref isValidationVisible, value); }
        public bool IsLoading { get => isLoading; set => SetProperty(ref isLoading, value); }
        public DateTime CurrentDate { get => currentDate; set => SetProperty(ref currentDate, value); }
        public ObservableCollection<InclusionDay> InclusionDays { get => inclusionDays; set => SetProperty(ref inclusionDays, value); }
        public Command AddCurrentDateAsOvertimeCommand { get; set; }
        public Command OpenCurrentDateModalCommand { get; set; }
        public Command<InclusionDay> RemoveInclusionDayCommand { get; set; }
        public Command<InclusionDay> InclusionDayTappedCommand { get; set; }

        public OvertimeViewModel(INavigationService navigationService, ISettingsService settingsService, ICalendarService calendarService) : base(navigationService)
        {
            this.settingsService = settingsService;
            this.calendarService = calendarService;
            RemoveInclusionDayCommand = new Command<InclusionDay>(RemoveInclusionDay);
            InclusionDayTappedCommand = new Command<InclusionDay>(InclusionDayTapped);
            OpenCurrentDateModalCommand = new Command(() => IsCurrentDateModalOpen = true);
            AddCurrentDateAsOvertimeCommand = new Command(AddCurrentDateAsOvertime);
        }

        /// <summary>
        /// Precondition: CurrentDate must fall on today or later, otherwise nothing changes. A day
        /// listed in that year's Exclusions shows the validation message and also stops here.
        /// </summary>
        public void AddCurrentDateAsOvertime()
        {
            DateTime startOfSelectedDate = Helpers.GetStartOfDay(CurrentDate);
            DateTime startOfToday = Helpers.GetStartOfDay(DateTime.Now);

            // Both sides are reduced to the start of their day, so the check is by calendar day
            // and any time of day today passes.
            if (startOfSelectedDate < startOfToday)
                return;

            Settings settings = settingsService.GetSettings();
            // Settings may come back without the year list, so it is created here and then filled
            // in place.
            if (settings.ExceptionYears == null)
                settings.ExceptionYears = new List<ExceptionYear>();
            ExceptionYear exceptionYear = settings.ExceptionYears.FirstOrDefault(y => y.Year == CurrentDate.Year);
            if (exceptionYear == null)
            {
                exceptionYear = new ExceptionYear
                {
                    Year = CurrentDate.Year
                };
                // Keeps ExceptionYears ascending by year: the new year goes just before the first
                // larger one. For example, with years Y1 and Y3 stored and Y2 added, it is
                // inserted at the index of Y3, giving Y1, Y2, Y3; with no larger year it is
                // appended.
                ExceptionYear orderedExceptional = settings.ExceptionYears.Where(y => y.Year > CurrentDate.Year).OrderBy(y => y.Year).FirstOrDefault();
                if (orderedExceptional == null)
                {
                    settings.ExceptionYears.Add(exceptionYear);
                }
                else
                {
                    int overtimeOrderedExceptionalIndex = settings.ExceptionYears.IndexOf(orderedExceptional);
                    settings.ExceptionYears.Insert(overtimeOrderedExceptionalIndex, exceptionYear);
                }
            }
            if (exceptionYear.Inclusions == null)
                exceptionYear.Inclusions = new List<InclusionDay>();
            // An exclusion on the same day blocks the add. IsValidationVisible then stays true
            // until a later call gets past this check.
            if (exceptionYear.Exclusions != null && exceptionYear.Exclusions.Any(y => y.Date == startOfSelectedDate))
            {
                IsValidationVisible = true;
                return;
            }
            else
            {
                IsValidationVisible = false;
            }
            // The new day starts with a single work period built from CurrentDate, and its Date is
            // the start of that day so it compares equal to other stored days.
            InclusionDay defaultInclusion = new InclusionDay
            {
                Date = startOfSelectedDate,
                WorkHours = new ObservableCollection<WorkPeriod>(){
                    Helpers.CreateDefaultWorkPeriod(CurrentDate)
                }
            };
            // Pairs with UnRegisterWorkHoursCollectionChanged in RemoveInclusionDay.
            defaultInclusion.RegisterWorkHoursCollectionChanged();
            // A day already stored is not added twice, and in that case settings are neither saved
            // nor is the spare-time calculation reset.
            if (!exceptionYear.Inclusions.Any(ex => ex.Date == startOfSelectedDate))
            {
                // Same sorted insert as for years: placed before the first later date, or appended
                // when none is later.
                InclusionDay orderedInclusion = exceptionYear.Inclusions.Where(ex => ex.Date > startOfSelectedDate).OrderBy(ex => ex.Date).FirstOrDefault();
                if (orderedInclusion == null)
                {
                    exceptionYear.Inclusions.Add(defaultInclusion);
                }
                else
                {
                    int overtimeOrderedInclusionIndex = exceptionYear.Inclusions.IndexOf(orderedInclusion);
                    exceptionYear.Inclusions.Insert(overtimeOrderedInclusionIndex, defaultInclusion);
                }
                settingsService.SaveSettings();
                calendarService.ResetSpareTimeCalculationTime();
            }
            // The list can be null here if the delayed FillInclusions callback has not yet run.
            if (InclusionDays == null)
                InclusionDays = new ObservableCollection<InclusionDay>();
            // Checked separately from the settings because the shown list may hide past days or
            // not yet hold this date; it uses the same ordered insert.
            if (!InclusionDays.Any(ex => ex.Date == startOfSelectedDate))
            {
                InclusionDay orderedInclusion = InclusionDays.Where(ex => ex.Date > startOfSelectedDate).OrderBy(ex => ex.Date).FirstOrDefault();
                if (orderedInclusion == null)
                {
                    InclusionDays.Add(defaultInclusion);
                }
                else
                {
                    int overtimeOrderedInclusionIndex = InclusionDays.IndexOf(orderedInclusion);
                    InclusionDays.Insert(overtimeOrderedInclusionIndex, defaultInclusion);
                }
            }
        }

        /// <summary>
        /// Only the day's Date is passed to the working-hours page, and the navigation task is not
        /// awaited.
        /// </summary>
        private void InclusionDayTapped(InclusionDay selectedDay)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add(Constants.NavigationParamInclusionDay, selectedDay.Date);
            NavigationService.NavigateAsync("DayWorkingHoursPage", navigationParameters);
        }
        /// <summary>
        /// Removes the day from the shown list, detaches its work-hours handler, removes it from
        /// its year's Inclusions in the settings, then saves and resets the spare-time calculation.
        /// </summary>
        private void RemoveInclusionDay(InclusionDay selectedDay)
        {
            InclusionDays.Remove(selectedDay);
            selectedDay.UnRegisterWorkHoursCollectionChanged();
            Settings settings = settingsService.GetSettings();
            if (settings.ExceptionYears != null)
            {
                settings.ExceptionYears.First(y => y.Year == selectedDay.Year).Inclusions.Remove(selectedDay);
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
            // Runs on every visit, so each return to the page resets the picked date to yesterday.
            CurrentDate = DateTime.Now.AddDays(-1);
            FillInclusions();
            // Subscribed here and removed in OnNavigatedFrom, so each visit holds one
            // subscription.
            PropertyChanged += OvertimeViewModel_PropertyChanged;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Rebuilds InclusionDays from the settings after a one-second delay on the main thread,
        /// where days are also added and removed.
        /// </summary>
        private void FillInclusions()
        {
            // Stays true until the delayed callback below clears it.
            IsLoading = true;
            // The rebuild waits one second, then runs on the main thread because it reads settings
            // and sets bound properties.
            Task.Delay(1000).ContinueWith(r => Device.BeginInvokeOnMainThread(() =>
            {
                Settings settings = settingsService.GetSettings();
                if (settings.ExceptionYears != null)
                {
                    DateTime startOfToday = Helpers.GetStartOfDay(DateTime.Now);
                    // Years without any inclusion are skipped. While past days are hidden, a year
                    // is kept only if at least one of its days is today or later.
                    IEnumerable<ExceptionYear> exceptionYears = settings.ExceptionYears.Where(y => y.Inclusions != null && y.Inclusions.Any());
                    if (!isPastDaysVisible)
                        exceptionYears = exceptionYears.Where(y => y.Inclusions.Any(ex => ex.Date >= startOfToday));
                    if (exceptionYears != null)
                    {
                        List<InclusionDay> days = new List<InclusionDay>();
                        // Days are gathered year by year in stored order. Hidden past days are
                        // filtered out per day, not only per year.
                        if (!isPastDaysVisible)
                            exceptionYears.ToList().ForEach(y => days.AddRange(y.Inclusions.Where(ex => ex.Date >= startOfToday)));
                        else
                            exceptionYears.ToList().ForEach(y => days.AddRange(y.Inclusions));
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The whole collection is replaced rather than edited, so the binding
                            // receives a single property change.
                            InclusionDays = new ObservableCollection<InclusionDay>(days);
                        });
                    }
                }
                // Also runs when ExceptionYears is null; InclusionDays then keeps its previous
                // value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoading = false;
                });
            }));

        }
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Detaching here stops an IsPastDaysVisible change from rebuilding the list while the
            // page is not shown.
            PropertyChanged -= OvertimeViewModel_PropertyChanged;
            InclusionDays = null;
        }

        private void OvertimeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the past-days toggle triggers a rebuild; other property changes are ignored.
            if (e.PropertyName == nameof(IsPastDaysVisible))
            {
                FillInclusions();
            }
        }
    }
}
