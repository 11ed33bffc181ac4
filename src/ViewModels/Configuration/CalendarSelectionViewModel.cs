/*
 * Lets the user pick which calendar the app works with. When the page opens, it loads the
 * available calendars in the background and publishes them as a bindable list. Tapping an entry
 * marks it as the only selected one, stores it as the current calendar in the settings and resets
 * the spare-time calculation. Background results reach the bound properties only through the main
 * thread, and leaving the page drops the list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PrinoTra.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PrinoTra.Models;

namespace PrinoTra.ViewModels.Configuration
{
    [Preserve(AllMembers = true)]
    [DataContract]
    public class CalendarSelectionViewModel : ViewModelBase
    {
        private readonly ICalendarService calendarService;
        private readonly ISettingsService settingsService;

        Command<Calendar> itemTappedCommand;
        ObservableCollection<Calendar> calendars;

        bool isLoading;

        /// <summary>
        /// The command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public Command<Calendar> ItemTappedCommand => itemTappedCommand ?? (itemTappedCommand = new Command<Calendar>(ItemSelected));

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public ObservableCollection<Calendar> Calendars
        {
            get => calendars;
            set => SetProperty(ref calendars, value);
        }

        public CalendarSelectionViewModel(INavigationService navigationService, ICalendarService calendarService, ISettingsService settingsService) : base(navigationService)
        {
            this.calendarService = calendarService;
            this.settingsService = settingsService;
        }


        /// <summary>
        /// Taps on null, read-only or stale calendars are ignored, as are taps that come before the
        /// list has loaded. Otherwise every entry's list flag is cleared before the tapped one is
        /// set, so only the tapped calendar stays marked.
        /// </summary>
        void ItemSelected(Calendar selectedCalendar)
        {
            if (selectedCalendar == null) return;
            if (Calendars == null) return;
            if (selectedCalendar.IsReadOnly || selectedCalendar.IsStale) return;

            Calendars.ForEach(c => c.IsSelectedInList = false);
            selectedCalendar.IsSelectedInList = true;

            Settings settings = settingsService.GetSettings();
            settings.CurrentCalendar = selectedCalendar;

            settingsService.SaveSettings();
            calendarService.ResetSpareTimeCalculationTime();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsLoading = true;

            // The lookup starts after a one-second delay. These continuations may run off the UI
            // thread, so both the failure and success paths change properties through
            // BeginInvokeOnMainThread.
            Task.Delay(1000).ContinueWith((r1) =>
            {
                calendarService.GetAndValidateAvailableCalendars().ContinueWith((r) =>
                {
                    // A failed lookup only ends the loading state.
                    if (r.IsFaulted) { Device.BeginInvokeOnMainThread(() => IsLoading = false); return; }
                    List<Calendar> calendars = r.Result;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.Calendars = new ObservableCollection<Calendar>(calendars);
                        IsLoading = false;
                    });
                });
            });
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Clearing the list here means the next visit shows no old entries until the reload
            // finishes.
            this.Calendars = null;
        }
    }
}
