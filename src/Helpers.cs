using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PrinoTra.Models;

namespace PrinoTra
{
    /// <summary>
    /// Date helpers for the free-time scan and the working plan. Work periods keep the date they
    /// were made on, so only their time of day counts.
    /// </summary>
    public static class Helpers
    {
        public static bool IsSameDay(this DateTime a, DateTime b) => a.Date == b.Date;

        public static DateTime GetStartOfDay(this DateTime date) => date.Date;

        public static DateTime GetEndOfDay(this DateTime date) => date.Date.AddDays(1).AddSeconds(-1);

        public static DateTime GetStartOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1);

        public static DateTime GetEndOfMonth(this DateTime date) => date.GetStartOfMonth().AddMonths(1).AddSeconds(-1);

        /// <summary>
        /// The start of every day from the day of from to the day of until, both included.
        /// </summary>
        public static List<DateTime> GetDatesOfPeriod(DateTime from, DateTime until)
        {
            var dates = new List<DateTime>();
            for (DateTime day = from.Date; day <= until.Date; day = day.AddDays(1)) dates.Add(day);
            return dates;
        }

        public static bool IsInWorkingHours(this DateTime time, WorkPeriod period) =>
            period.From.TimeOfDay <= time.TimeOfDay && time.TimeOfDay <= period.To.TimeOfDay;

        /// <summary>
        /// Weekday values are the first three letters of the English day name, Sun to Sat.
        /// </summary>
        public static WeekDay GetWeekDay(this DateTime date, Settings settings) =>
            settings.WeekDays.First(wd => wd.Value == date.DayOfWeek.ToString().Substring(0, 3));

        public static bool IsInclusionYearDateAndTime(DateTime date, Settings settings) => date.GetInclusionYearDay(settings) != null;

        public static InclusionDay GetInclusionYearDay(this DateTime date, Settings settings) =>
            GetExceptionYear(date, settings)?.Inclusions?.FirstOrDefault(i => i.Date == date.Date);

        /// <summary>
        /// A day off of its year, or a weekday marked as not working (such a weekday has no
        /// periods, and an empty list would otherwise count as a whole working day).
        /// </summary>
        public static bool IsExcludedDay(DateTime date, Settings settings)
        {
            if (GetExceptionYear(date, settings)?.Exclusions?.Any(e => e.Date == date.Date) == true) return true;
            return date.GetWeekDay(settings).IsExclusion;
        }

        public static WorkPeriod CreateDefaultWorkPeriod(DateTime date) => new WorkPeriod
        {
            From = date.Date.AddHours(9),
            To = date.Date.AddHours(17).AddSeconds(59)
        };

        public static string GetShortTimeString(DateTime time) => time.ToString(Constants.ShortTimeFormat, CultureInfo.InvariantCulture);

        public static CultureInfo GetCultureInfo(string locale) => new CultureInfo(locale);

        private static ExceptionYear GetExceptionYear(DateTime date, Settings settings) =>
            settings.ExceptionYears?.FirstOrDefault(y => y.Year == date.Year);
    }
}
