/*
 * Holds the app settings persisted as JSON; lists and SearchMode may deserialize as null or blank
 * and are filled with defaults or empty values when the settings service loads them.
 */
using System.Collections.Generic;

namespace PrinoTra.Models
{
    public class Settings
    {
        public Calendar CurrentCalendar { get; set; }
        public string SearchMode { get; set; }
        public string Locale { get; set; }
        public bool IsShowOccupiedEvents { get; set; }
        public bool IsIgnoreAllDayEvents { get; set; }
        public int SelectedDateUntilOptionIndex { get; set; }
        //Common Durations
        public List<CommonDuration> CommonDurations { get; set; }
        //Working Plan
        public List<WeekDay> WeekDays { get; set; }
        //Overtime, Days Off and Holidays
        public List<ExceptionYear> ExceptionYears { get; set; }
    }
}
