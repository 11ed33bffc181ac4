/*
 * Models one weekday for binding, deriving its summary text, icon glyph and background from
 * IsExclusion and WorkHours. All three use the same precedence: exclusion first, then missing or
 * empty hours, then the listed hours. Replacing either property re-announces all three derived
 * values. Edits inside the collection are announced only after RegisterWorkHoursCollectionChanged
 * has been called for that collection instance.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using PrinoTra.Resx;

namespace PrinoTra.Models
{
    public class WeekDay : BindableBase
    {
        public string Value { get; set; }
        public string Label { get; set; }

        bool isExclusion;
        public bool IsExclusion
        {
            get => isExclusion;
            set
            {
                // SetProperty reports IsExclusion only when it changes, but the three derived
                // notifications below are raised on every set.
                this.SetProperty(ref isExclusion, value);
                RaisePropertyChanged(nameof(WorkHoursIcon));
                RaisePropertyChanged(nameof(WorkHoursIconBackground));
                RaisePropertyChanged(nameof(WorkHoursCommaSep));
            }
        }

        System.Collections.ObjectModel.ObservableCollection<WorkPeriod> workHours;
        public System.Collections.ObjectModel.ObservableCollection<WorkPeriod> WorkHours
        {
            get => workHours;
            set
            {
                this.SetProperty(ref workHours, value);
                RaisePropertyChanged(nameof(WorkHoursIcon));
                RaisePropertyChanged(nameof(WorkHoursIconBackground));
                RaisePropertyChanged(nameof(WorkHoursCommaSep));
            }
        }

        /// <summary>
        /// Throws if WorkHours is null. It subscribes only the current collection, so call it again
        /// after assigning a new WorkHours. Each extra call on the same collection adds another
        /// handler.
        /// </summary>
        public void RegisterWorkHoursCollectionChanged()
        {
            WorkHours.CollectionChanged += (object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                => { RaisePropertyChanged(nameof(WorkHoursIcon)); RaisePropertyChanged(nameof(WorkHoursIconBackground)); RaisePropertyChanged(nameof(WorkHoursCommaSep)); };
        }

        public string WorkHoursCommaSep 
        { 
            get 
            {
                // IsExclusion wins even when hours exist, so an excluded day with two periods
                // still gets the exclusion text.
                if (IsExclusion) return ResourceLoader.Instance.GetString("YOU_DONT_WORK_THIS_DAY");
                else if (WorkHours == null || !WorkHours.Any()) return ResourceLoader.Instance.GetString("NO_WORKING_HOURS_1");
                else return $"{ResourceLoader.Instance.GetString("WORKING_HOURS")}: {string.Join(", ", WorkHours.Select(wh => wh.ToString()))}";
            } 
        }

        public string WorkHoursIcon { get { if (IsExclusion) return "\uF739"; else if (WorkHours == null || !WorkHours.Any()) return "\uF2D6"; else return "\uF12C"; } }

        public string WorkHoursIconBackground { get { if (IsExclusion) return "#FF6585"; else if (WorkHours == null || !WorkHours.Any()) return "#bfbf00"; else return "#3ACC6C"; } }
    }

    public class WorkPeriod
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }

        public override string ToString()
        {
            return $"{Helpers.GetShortTimeString(From)} - {Helpers.GetShortTimeString(To)}";
        }
    }
}
