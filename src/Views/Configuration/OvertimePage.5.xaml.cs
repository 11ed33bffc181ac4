using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoTra.Helpers;
using PrinoTra.Models;
using PrinoTra.Models.UnitOfWork;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OvertimePage : ContentPage
    {
        OvertimePageViewModel viewModel;
        bool addWorkHours;
        TimeSpan popupPosition1;
        TimeSpan popupPosition2;

        public OvertimePage()
        {
            InitializeComponent();
            viewModel = new OvertimePageViewModel();
            BindingContext = viewModel;
            // The BindingContext is set before the days are built so the bindings see the
            // populated collections.
            viewModel.ConstructInclusionDays();
            // These subscriptions come after InitializeComponent because inclusionTable is created
            // there.
            inclusionTable.PopupCancelButtonHandler += InclusionTablePopupCancelButtonHandler;
            inclusionTable.PopupOpenedHandler += InclusionTablePopupOpenedHandler;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The line break label shows only on UWP and is re-evaluated each time the page
            // appears.
            lineBreakLbl.IsVisible = DeviceInfo.Platform == DevicePlatform.UWP;
        }
      
        private void PopupSaveBtnHandler(object sender, EventArgs e)
        {
            if (viewModel.RequiresSaveWarning)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // WorkHoursToEarn4 is held as a fraction of a day, so it is scaled to
                    // milliseconds for the picker. For example, 0.5 × 24 × 60 × 60 × 1000 =
                    // 43,200,000 ms, which is 12:00. Convert.ToInt32 throws OverflowException
                    // above int.MaxValue ms, about 24.8 days.
                    popupPosition1 = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(viewModel.InclusionDaySaving.WorkHoursToEarn4 * 24 * 60 * 60 * 1000));
                    popupPosition2 = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(viewModel.InclusionDaySaving.WorkHoursToEarn1 * 24 * 60 * 60 * 1000));
                    timePicker1.Time = popupPosition1;
                    timePicker2.Time = popupPosition2;
                    saveWarningPopup.Show();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await viewModel.SaveInclusionTime(false);
                });
            }
            // This runs right after the work is queued, before it executes. The flag is therefore
            // already false when the queued save or popup runs, and the next save click skips the
            // warning.
            viewModel.RequiresSaveWarning = false;
        }

        private async void SaveWarningPopupAddBtnHandler(object sender, EventArgs e)
        {
            // The loop repeats the close until the popup reports it is no longer open.
            while (saveWarningPopup.IsOpen)
            {
                saveWarningPopup.IsOpen = false;
            }

            // TotalDays turns the picked times back into day fractions, the inverse of the scaling
            // done when the popup opened. For example, 06:00 becomes 0.25.
            viewModel.InclusionDaySaving.WorkHoursToEarn4 = timePicker1.Time.TotalDays;
            viewModel.InclusionDaySaving.WorkHoursToEarn1 = timePicker2.Time.TotalDays;
            TimeSpan start = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(viewModel.InclusionDaySaving.WorkHoursToEarn4 * 24 * 60 * 60 * 1000));
            TimeSpan end = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(viewModel.InclusionDaySaving.WorkHoursToEarn1 * 24 * 60 * 60 * 1000));
            // Saving goes ahead only when start is strictly greater than end and neither value is
            // negative. A negative day fraction makes AddDays land before DateTime.Now. The two
            // DateTime.Now reads are separate calls, but a negative offset still lands earlier.
            if (TimeSpan.Compare(start, end) == 0 || TimeSpan.Compare(start, end) == -1 || DateTime.Now.AddDays(viewModel.InclusionDaySaving.WorkHoursToEarn1) < DateTime.Now || DateTime.Now.AddDays(viewModel.InclusionDaySaving.WorkHoursToEarn4) < DateTime.Now)
            {
                // The inclusion popup is closed before the alert so the alert is not shown over
                // it.
                if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
                await App.Current.MainPage.DisplayAlert("Error", "One or more of the time values were invalid.\n\nThe value for 'Start' cannot be greater than or equal to 'End'. 'Time From Now' values cannot be less than zero and 'Time From Now' values cannot exceed two years. Please correct the errors and then save again.", "OK");
                while (inclusionTable.IsOpen)
                {
                    inclusionTable.IsOpen = false;
                }
                // Queuing defers PopIfAccessedDirectly until after the alert's await has finished
                // and this handler has returned.
                Device.BeginInvokeOnMainThread(() => inclusionTable.PopIfAccessedDirectly());
                if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
            } 
            else
            {
                if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
                await viewModel.SaveInclusionTime(true);
                // The page is popped only after SaveInclusionTime(true) has completed, so the save
                // is not cut off by navigation.
                await Device.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
            }
        }

        private void SaveWarningPopupCancelBtnHandler(object sender, EventArgs e)
        {
            saveWarningPopup.Hide();
        }

        private void ExclusionAddBtnHandler(object sender, EventArgs e)
        {
            addWorkHours = false;
            // A new item replaces the one being edited before the popup state is reset, so the
            // bindings refreshed below see the new object.
            viewModel.ExclusionDaySave = new ExclusionDay(true);
            while (inclusionTable.IsOpen)
            {
                inclusionTable.IsOpen = false;
            }
            // nameof on a nested member gives only the last name, so these notifications are
            // raised on viewModel as "DBusyTimeCommaSep" and so on.
            viewModel.OnPropertyChanged(nameof(viewModel.ExclusionDaySave.DBusyTimeCommaSep));
            viewModel.OnPropertyChanged(nameof(viewModel.ExclusionDaySave.DBusyTimeIconBackground));
            viewModel.OnPropertyChanged(nameof(viewModel.ExclusionDaySave.DBusyTimeIcon));
            inclusionTable.PopIfAccessedDirectly();
            if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
        }

        private void InclusionAddBtnHandler(object sender, EventArgs e)
        {
            addWorkHours = true;
            // addWorkHours is set first because ArchiveSwitchPopSw and getCurrentItemID choose
            // between the inclusion and exclusion items by this flag.
            viewModel.InclusionDaySave = new InclusionDay(true);
            while (inclusionTable.IsOpen)
            {
                inclusionTable.IsOpen = false;
            }
            viewModel.OnPropertyChanged(nameof(viewModel.InclusionDaySave.WorkHoursCommaSep));
            viewModel.OnPropertyChanged(nameof(viewModel.InclusionDaySave.WorkHoursIconBackground));
            viewModel.OnPropertyChanged(nameof(viewModel.InclusionDaySave.WorkHoursIcon));
            inclusionTable.PopIfAccessedDirectly();
            if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
        }

        private void ExclusionTable_EditHandler(object sender, EventArgs e)
        {
            addWorkHours = false;
            if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
            inclusionTable.PopIfAccessedDirectly();
        }

        private void InclusionTable_EditHandler(object sender, EventArgs e)
        {
            addWorkHours = true;
            if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
            inclusionTable.PopIfAccessedDirectly();
        }

        private void InclusionTable_CancelButtonHandler(object sender, EventArgs e)
        {
            if (inclusionTable.IsOpen) inclusionTable.IsOpen = false;
        }

        private void InclusionTablePopupOpenedHandler(object sender, EventArgs e)
        {
            if (addWorkHours)
            {
                // The time switch is only ever turned on here, never off. When WorkHoursOn is
                // false, it keeps its previous state.
                if (viewModel.InclusionDaySaving.WorkHoursOn) inclusionTimeSwitch.IsToggled = true;
            }
            ArchiveSwitchPopSw();
        }

        private void ArchiveSwitchPopSw()
        {
            // An Id of 0 marks an item that has not been saved yet, so it has no archives to
            // reflect in the switches.
            if (getCurrentItemID() != 0)
            {
                plus4OccurrenceSwitch.IsVisible = true;
                plus24OccurrenceSwitch.IsVisible = true;
                IEnumerable<Archive> archives = null;
                // The usage code pair depends on WorkHoursEnabled: 20/21 for work hours, 30/31 for
                // blacked-out times. The archives must also point back to the item being edited
                // through PreviousId.
                if (addWorkHours) archives = SaveDataHelper.Archives.Where(a => a.Usage == (viewModel.LiveDataHelper.WorkHoursEnabled ? 20 : 21) && a.PreviousId == viewModel.InclusionDaySaving.Id);
                else archives = SaveDataHelper.Archives.Where(a => a.Usage == (viewModel.LiveDataHelper.WorkHoursEnabled ? 30 : 31) && a.PreviousId == viewModel.ExclusionDaySave.Id);
                List<int> plusedOccurrences = new List<int>();
                foreach (Archive archive in archives)
                {
                    // "_+24" is tested first so +24 archives never reach the numeric split below.
                    if (archive.Uid.Contains("_+24"))
                    {
                        plus24OccurrenceSwitch.IsActivated = true;
                    }
                    else
                    {
                        // The Uid is split on both '_' and '-', and the third piece is read as the
                        // occurrence number. A Uid shaped like "x_+4-3" gives 3. Fewer than three
                        // pieces throws IndexOutOfRangeException, and a non-numeric third piece
                        // throws FormatException.
                        string[] split = archive.Uid.Split(new char[] { '_', '-' });
                        plusedOccurrences.Add(Convert.ToInt32(split[2]));
                    }
                }
                if (plusedOccurrences.Count > 0) plus4OccurrenceSwitch.IsActivated = true;
            }
            else
            {
                if (viewModel.LiveDataHelper.WorkHoursEnabled)
                {
                    // For a new item in work-hours mode, only blacked-out times show the +4
                    // switch. +24 stays hidden in both modes.
                    if (addWorkHours) plus4OccurrenceSwitch.IsVisible = false;
                    else plus4OccurrenceSwitch.IsVisible = true;
                    plus24OccurrenceSwitch.IsVisible = false;
                }
                else
                {
                    plus24OccurrenceSwitch.IsVisible = false;
                    plus4OccurrenceSwitch.IsVisible = true;
                }
            }
        }

        private int getCurrentItemID()
        {
            // This reads InclusionDaySaving, while the add handler replaces InclusionDaySave, so
            // the two names refer to separate properties.
            if (addWorkHours) return viewModel.InclusionDaySaving.Id;
            else return viewModel.ExclusionDaySave.Id;
        }

        private void Plus4SwitchHandler(object sender, EventArgs e)
        {
            // Archives are added when IsActivated is false and removed otherwise, so the branch
            // depends on the value the switch holds when this handler runs.
            if (!plus4OccurrenceSwitch.IsActivated)
            {
                // This tests > 0, whereas ArchiveSwitchPopSw tests != 0. A negative Id takes the
                // unsaved branch here.
                if (getCurrentItemID() > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await viewModel.AddArchives(plus4OccurrenceSwitch, plus24OccurrenceSwitch, addWorkHours, false, true);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The picker is set to the ColorCodes entry first. The hex assignment
                        // below replaces it, so the hex value is the one that remains.
                        colorPicker.SelectedItem = popupModel2.ColorCodes[11];
                        iconPicker.SelectedItem = "createNewRstIconMdpi";
                        if (addWorkHours)
                        {
                            viewModel.InclusionDaySaving.Plusmode = "+4"; 
                            colorPicker.SelectedItem = "#f27d20";
                        }
                        else
                        {
                            viewModel.ExclusionDaySave.Plusmode = "+4";
                            colorPicker.SelectedItem = "#000057";
                        }

                        if (iconPicker.SelectedItem.ToString().Contains("Mdpi"))
                        {
                            iconPicker.SelectedItem = "createNewRstIconMdpi";
                        }
                    });

                    // Both actions are queued on the main thread in order, so the picker changes
                    // apply before the alert shows. The switch is reset only after the alert is
                    // dismissed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        string content = "+4 Occurrence";
                        string cancelBtn = "Cancel";
                        if (addWorkHours) await App.Current.MainPage.DisplayAlert("Workhour Time-Slot Needed", content + "s \ncan only be created for \nunsaved workhours or live workhours. \n\nYou must save this workhour before attempting to add a " + content + ".", cancelBtn);
                        else await App.Current.MainPage.DisplayAlert("Blacked-Out Time-Slot Needed", content + "s \ncan only be created for \nunsaved blacked-out times or live blacked-out times. \n\nYou must save this blacked-out time before attempting to add a " + content + ".", cancelBtn);
                        plus4OccurrenceSwitch.IsActivated = false;
                    });
                }
            }
            else
            {
                // The trailing '-' keeps this pattern from matching "_+24" Uids, and "_+24" does
                // not match "_+4-" Uids.
                Device.BeginInvokeOnMainThread(() => viewModel.RemoveArchive("_+4-"));
            }
        }

        private void Plus24SwitchHandler(object sender, EventArgs e)
        {
            if (!plus24OccurrenceSwitch.IsActivated)
            {
                if (getCurrentItemID() > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await viewModel.AddArchives(plus4OccurrenceSwitch, plus24OccurrenceSwitch, addWorkHours);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        colorPicker.SelectedItem = popupModel2.ColorCodes[10];
                        iconPicker.SelectedItem = "createNewMassageIconMdpi";
                        if (addWorkHours)
                        {
                            viewModel.InclusionDaySaving.Plusmode = "+24";
                            colorPicker.SelectedItem = "#f27d20";
                        }
                        else
                        {
                            viewModel.ExclusionDaySave.Plusmode = "+24";
                            colorPicker.SelectedItem = "#000000";
                        }

                        if (iconPicker.SelectedItem.ToString().Contains("Mdpi"))
                        {
                            iconPicker.SelectedItem = "createNewMassageIconMdpi";
                        }
                    });

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        string content = "+24 Occurrence";
                        string cancelBtn = "Cancel";
                        if (addWorkHours) await App.Current.MainPage.DisplayAlert("Workhour Time-Slot Needed", content + "s \ncan only be created for \nunsaved workhours or live workhours. \n\nYou must save this workhour before attempting to add a " + content + ".", cancelBtn);
                        else await App.Current.MainPage.DisplayAlert("Blacked-Out Time-Slot Needed", content + "s \ncan only be created for \nunsaved blacked-out times or live blacked-out times. \n\nYou must save this blacked-out time before attempting to add a " + content + ".", cancelBtn);
                         plus24OccurrenceSwitch.IsActivated = false;
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => viewModel.RemoveArchive("_+24"));
            }
        }

        private void InclusionTablePopupCancelButtonHandler(object sender, EventArgs e)
        {
            addPlusOccurrenceBtnPopSw();
        }

        private void addPlusOccurrenceBtnPopSw()
        {
            int id = -1;
            int editId = -1;
            int bId = -1;
            int inclusionCount = 0;
            int exclusionCount = 0;
            foreach (InclusionDay c in SaveDataHelper.InclusionDays)
            {
                if (c.Id > id) id = c.Id;
                if (c.EditMode == true) editId = c.Id;
                if(c.Usage == (viewModel.LiveDataHelper.WorkHoursEnabled ? 20 : 21)) inclusionCount++;
            }
            foreach (ExclusionDay c in SaveDataHelper.ExclusionDays)
            {
                if (c.Id > bId) bId = c.Id;
                if (c.EditMode == true) editId = c.Id;
                if (c.Usage == (viewModel.LiveDataHelper.WorkHoursEnabled ? 30 : 31)) exclusionCount++;
            }
        }

        private void TimePickerAppearingHandler(object sender, EventArgs e)
        {
            // Every picker name is passed with the same sender, so one handler serves all six
            // pickers.
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker1");
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker2");
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker3");
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker4");
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker5");
            TimePickerTabbingAlwaysOnController.customTimePickerTabbedHandler(sender, "timePicker6");
        }
    }
}
