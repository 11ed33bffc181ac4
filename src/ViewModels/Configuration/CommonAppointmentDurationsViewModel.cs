/*
 * Keeps a sorted list of common appointment lengths in minutes, shown through CommonDurations and
 * stored in the settings returned by ISettingsService. OnNavigatedTo copies the stored list into a
 * fresh observable collection. The add and remove commands then change that collection and the
 * stored list side by side, and save after each change.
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
    public class CommonAppointmentDurationsViewModel : ViewModelBase
    {
        #region Atributes      

        private ISettingsService settingsService;

        private int currentDuration = 5;
        private bool isAddDurationModalOpen;
        private ObservableCollection<CommonDuration> commonDurations;

        #endregion

        public CommonAppointmentDurationsViewModel(INavigationService navigationService, ISettingsService settingsService) : base(navigationService)
        {
            this.settingsService = settingsService;

            AddCurrentDurationCommand = new Command(AddCurrentDuration);
            RemoveDurationCommand = new Command<CommonDuration>(RemoveDuration);

            OpenAddDurationModalCommand = new Command(() => IsAddDurationModalOpen = true);
        }

        #region Properties

        public int CurrentDuration
        {
            get => currentDuration;
            set => SetProperty(ref currentDuration, value);
        }

        public bool IsAddDurationModalOpen
        {
            get => isAddDurationModalOpen;
            set => SetProperty(ref isAddDurationModalOpen, value);
        }

        public ObservableCollection<CommonDuration> CommonDurations
        {
            get => commonDurations;
            set => SetProperty(ref commonDurations, value);
        }

        #endregion

        #region Commands

        public Command AddCurrentDurationCommand { get; private set; }
        public Command<CommonDuration> RemoveDurationCommand { get; private set; }
        public Command OpenAddDurationModalCommand { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// Inserts CurrentDuration in ascending minute order so the shown and stored lists stay
        /// sorted. A value of zero is ignored, and so is a value already present. CommonDurations
        /// must already be filled by OnNavigatedTo, since it is read without a null check.
        /// </summary>
        public void AddCurrentDuration()
        {
            if (CurrentDuration == 0)
                return;

            // duration not already in collection
            if (CommonDurations.Select(cd => cd.Minutes).Contains(CurrentDuration))
                return;

            var settings = settingsService.GetSettings();

            var commonDuration = new CommonDuration() { Minutes = CurrentDuration };
            commonDuration.FillName();

            // The new entry goes before the smallest larger duration. Example: with 15, 30 and 60
            // stored and CurrentDuration 45, the match is 60 at index 2, so 45 is inserted at
            // index 2, giving 15, 30, 45, 60.
            var firstDurationGreater = CommonDurations.OrderBy(d => d.Minutes).FirstOrDefault(d => d.Minutes > CurrentDuration);

            if (firstDurationGreater == null)
            {
                CommonDurations.Add(commonDuration);
                settings.CommonDurations.Add(commonDuration);
            }
            else
            {
                // The index comes from the shown collection and is reused for the stored list.
                // This relies on both holding the same items in the same order, as OnNavigatedTo
                // leaves them.
                var indexToInsert = CommonDurations.IndexOf(firstDurationGreater);
                CommonDurations.Insert(indexToInsert, commonDuration);
                settings.CommonDurations.Insert(indexToInsert, commonDuration);
            }

            settingsService.SaveSettings();
        }

        /// <summary>
        /// Removes the given item from both the shown collection and the stored list, then saves
        /// once.
        /// </summary>
        private void RemoveDuration(CommonDuration duration)
        {
            var settings = settingsService.GetSettings();

            CommonDurations.Remove(duration);
            settings.CommonDurations.Remove(duration);

            settingsService.SaveSettings();
        }

        /// <summary>
        /// Names are refilled on every visit. The null-conditional skips that step when settings
        /// hold no durations list.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var settings = settingsService.GetSettings();
            settings.CommonDurations?.ForEach(cd => cd.FillName());

            // Force refresh
            CommonDurations = new ObservableCollection<CommonDuration>(settings.CommonDurations);

            base.OnNavigatedTo(parameters);
        }

        #endregion
    }
}
