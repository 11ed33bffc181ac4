/*
 * Holds an included date with its work periods and derives an icon glyph, a background color and a
 * summary text from that list for binding. Assigning a new WorkHours collection notifies all three
 * derived properties. Edits inside the collection notify them only after
 * RegisterWorkHoursCollectionChanged has attached the handler to the current collection.
 */
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PrinoTra.Resx;

namespace PrinoTra.Models
{
    public class InclusionDay : BindableBase
    {
        public DateTime Date { get; set; }

        private ObservableCollection<WorkPeriod> workHours;
        public ObservableCollection<WorkPeriod> WorkHours
        {
            get { return workHours; }
            set 
            { 
                SetProperty(ref workHours, value);
                RaisePropertyChanged(nameof(WorkHoursIcon));
                RaisePropertyChanged(nameof(WorkHoursIconBackground));
                RaisePropertyChanged(nameof(WorkHoursCommaSep));
            }
        }

        /// <summary>
        /// Call only after WorkHours holds a non-null collection, since a null collection makes
        /// this throw. Call again after each replacement, because the handler stays on the
        /// collection it was attached to. Each extra call without unregistering attaches the
        /// handler once more.
        /// </summary>
        public void RegisterWorkHoursCollectionChanged()
        {
            WorkHours.CollectionChanged += WorkHours_CollectionChanged;
        }
        public void UnRegisterWorkHoursCollectionChanged()
        {
            WorkHours.CollectionChanged -= WorkHours_CollectionChanged;
        }
        public int Year
        {
            get { return Date.Year; }
        }

        public override string ToString()
        {
            return Date.ToLongDateString();
        }

        public string WorkHoursIcon
        {
            get
            {
                // A null list and an empty list are both treated as having no work hours, so they
                // share one glyph and one color.
                if (WorkHours == null || !WorkHours.Any()) return "\xF2D6";
                else return "\xF12C";
            }
        }

        public string WorkHoursIconBackground
        {
            get
            {
                if (WorkHours == null || !WorkHours.Any()) return "#bfbf00";
                else return "#3ACC6C";
            }
        }

        public string WorkHoursCommaSep
        {
            get
            {
                // When periods exist, the text is the localized label, a colon, then each period's
                // ToString, all joined by commas.
                if (WorkHours == null || !WorkHours.Any())
                    return ResourceLoader.Instance.GetString("NO_WORKING_HOURS_1");
                else return $"{ResourceLoader.Instance.GetString("WORKING_HOURS")}: " + string.Join(", ", WorkHours.Select(wh => wh.ToString()));
            }
        }

        private void WorkHours_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(WorkHoursIcon));
            RaisePropertyChanged(nameof(WorkHoursIconBackground));
            RaisePropertyChanged(nameof(WorkHoursCommaSep));
        }
    }
}
