/*
 * Supplies fixed option lists: languages, the default week with its work hours, search modes and
 * the date-until choices. Every getter returns the same list instance it keeps in a field, so
 * changes a caller makes to a returned list or its items are seen by later callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PrinoTra.Services;
using PrinoTra.Models;

namespace PrinoTra.ServiceImpelementations
{
    public class HelperService : IHelperService
    {
        private List<Language> availableLanguages = new List<Language>() { new Language { Value = "en" }, new Language { Value = "el" } };
        private List<WeekDay> defaultWeekDays = new List<WeekDay>() {
            new WeekDay { Value = "Sun", IsExclusion = true },
            new WeekDay { Value = "Mon", IsExclusion = false, },
            new WeekDay { Value = "Tue", IsExclusion = false },
            new WeekDay { Value = "Wed", IsExclusion = false },
            new WeekDay { Value = "Thu", IsExclusion = false },
            new WeekDay { Value = "Fri", IsExclusion = false },
            new WeekDay { Value = "Sat", IsExclusion = true }
        };
        private List<string> searchModes = new List<string>() { "Agenda", "Calendar" };
        private List<DateUntilOption> dateUntilOptions;

        public List<Language> GetAvailableLanguages()
        {
            return availableLanguages;
        }

        /// <summary>
        /// With forceInitialize, Monday to Friday each get a fresh collection holding one default
        /// work period built from the current time, replacing any earlier hours; Sunday and
        /// Saturday are left as they are. Without it, the list is returned unchanged.
        /// </summary>
        public List<WeekDay> GetDefaultWeekDays(bool forceInitialize)
        {
            if (forceInitialize)
            {
                defaultWeekDays.ForEach(wd =>
                {
                    if (wd.Value == "Sun" || wd.Value == "Sat") return;

                    WorkPeriod wp = Helpers.CreateDefaultWorkPeriod(DateTime.Now);
                    wd.WorkHours = new ObservableCollection<WorkPeriod>();
                    wd.WorkHours.Add(wp);
                });
            }
            return defaultWeekDays;
        }

        public List<string> GetSearchModes()
        {
            return searchModes;
        }

        /// <summary>
        /// Built on the first call and then cached, so every date stays fixed relative to that
        /// first call. NumericValue matches the months added: a first call in January gives
        /// GetEndOfMonth of February, March, April and July.
        /// </summary>
        public List<DateUntilOption> GetDateUntilOptions()
        {
            if (dateUntilOptions == null)
            {
                DateTime settingDate = DateTime.Now;
                dateUntilOptions = new List<DateUntilOption>
                {
                    new DateUntilOption
                    {
                        Value = "nextMonth",
                        NumericValue = "1",
                        DateUntil = settingDate.AddMonths(1).GetEndOfMonth()
                    },
                    new DateUntilOption
                    {
                        Value = "nextTwoMonths",
                        NumericValue = "2",
                        DateUntil = settingDate.AddMonths(2).GetEndOfMonth()
                    },
                    new DateUntilOption
                    {
                        Value = "nextThreeMonths",
                        NumericValue = "3",
                        DateUntil = settingDate.AddMonths(3).GetEndOfMonth()
                    },
                    new DateUntilOption
                    {
                        Value = "nextSixMonths",
                        NumericValue = "6",
                        DateUntil = settingDate.AddMonths(6).GetEndOfMonth()
                    }
                };
            }
            return dateUntilOptions;
        }
    }
}
