/*
 * Edits a bindable collection of WorkPeriod items. Two time pickers define a period, the add
 * button inserts it into the collection ordered by start time, and swiping a list item removes it.
 * The bound collection is the list's ItemsSource, and the control listens to its CollectionChanged
 * so that either a no-periods label or the list grid is shown. A period is valid only when its
 * start time is strictly before its end time.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PrinoTra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkingHoursEditorControl : ContentView {

        public static readonly BindableProperty WorkHoursProperty =
            BindableProperty.Create(propertyName: nameof(WorkHours),
                                    returnType: typeof(ObservableCollection<WorkPeriod>),
                                    declaringType: typeof(WorkingHoursEditorControl),
                                    defaultValue: null,
                                    propertyChanged: OnWorkHoursChanged);
        public ObservableCollection<WorkPeriod> WorkHours {
            set => SetValue(WorkHoursProperty, value);
            get => (ObservableCollection<WorkPeriod>)GetValue(WorkHoursProperty);
        }

        public WorkingHoursEditorControl() {
            InitializeComponent();
            // At construction WorkHours still holds its null default. The list gets its real
            // source later, when a binding assigns a collection and OnWorkHoursChanged runs.
            workingHours.ItemsSource = WorkHours;
        }

        static void OnWorkHoursChanged(BindableObject bindable, object oldValue, object newValue) {
            var thisView = bindable as WorkingHoursEditorControl;
            var newWorkHours = newValue as ObservableCollection<WorkPeriod>;

            // Subscribing to the new collection keeps the label and grid in step with changes made
            // outside this control as well.
            thisView.workingHours.ItemsSource = newWorkHours;

            // The replaced collection stops updating this view.
            if (oldValue is ObservableCollection<WorkPeriod> oldWorkHours)
                oldWorkHours.CollectionChanged -= thisView.WorkHours_CollectionChanged;
            if (newWorkHours != null) {
                newWorkHours.CollectionChanged += thisView.WorkHours_CollectionChanged;
            }
            thisView.ToggleNoWorkingHoursWarning();
        }

        private void WorkHours_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ToggleNoWorkingHoursWarning();

        private void timePicker_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // This reruns on any picker property change, so the label always reflects the current
            // pair. For example, 09:00 to 09:00 is not strictly earlier, so the label shows.
            validationLabel.IsVisible = !IsWorkPeriodsCorrect();
        }

        private bool IsWorkPeriodsCorrect() {
            return timePickerFrom.Time < timePickerTo.Time;
        }

        private void addButton_Clicked(object sender, EventArgs e) {
            if (!IsWorkPeriodsCorrect()) {
                return;
            }

            // Assigning here goes through OnWorkHoursChanged, which sets ItemsSource and
            // subscribes before the add below.
            if (WorkHours == null)
                WorkHours = new ObservableCollection<WorkPeriod>();

            DateTime date = DateTime.Today;
            TimeSpan from = timePickerFrom.Time;
            TimeSpan to = timePickerTo.Time;

            DateTime fromWithDate = new DateTime(date.Year, date.Month, date.Day, from.Hours, from.Minutes, 0);
            // The end gets second 59 and the start gets second 0, so 09:00–17:00 becomes 09:00:00
            // to 17:00:59 of today. Any seconds on the pickers are dropped.
            DateTime toWithDate = new DateTime(date.Year, date.Month, date.Day, to.Hours, to.Minutes, 59);

            WorkPeriod period = new WorkPeriod {
                From = fromWithDate,
                To = toWithDate
            };

            // Duplicates are found by comparing WorkPeriod.ToString text, and they are skipped
            // without any message.
            if (WorkHours.Any(wh => wh.ToString() == period.ToString())) {
                ToggleNoWorkingHoursWarning();
                return;
            }

            if (WorkHours.Any() == false) {
                WorkHours.Add(period);
            }
            else {
                // The new period goes before the earliest period that starts later. With starts
                // 08:00 and 13:00, a 10:00 period is inserted at index 1. Equal starts are not
                // greater, so the new period lands after them.
                WorkPeriod greaterFromPeriod = WorkHours.Where(p => p.From > period.From)
                                                        .OrderBy(p => p.From)
                                                        .FirstOrDefault();

                if (greaterFromPeriod == null) {
                    WorkHours.Add(period);
                }
                else {
                    int index = WorkHours.IndexOf(greaterFromPeriod);
                    WorkHours.Insert(index, period);
                }
            }

            ToggleNoWorkingHoursWarning();
        }

        private void ToggleNoWorkingHoursWarning() {
            if (WorkHours == null || WorkHours.Any() == false) {
                LblNoWorkingHours.IsVisible = true;
                GridWorkingHours.IsVisible = false;
            }
            else {
                LblNoWorkingHours.IsVisible = false;
                GridWorkingHours.IsVisible = true;
            }
        }

        private void workingHours_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e) {
            // The swiped row's data is removed from the bound collection, which also updates the
            // list.
            var workPeriod = e.ItemData as WorkPeriod;
            WorkHours.Remove(workPeriod);

            ToggleNoWorkingHoursWarning();
        }
    }
}
