/*
 * Calls CalendarService.CalculateSpareTime directly over a device built from a plan and busy
 * events. The result is then reduced to the available slots as "MM-dd HH:mm-HH:mm" strings. The
 * returned events mix free slots (IsAvailable) with the busy events that split them. Each Scan
 * builds and disposes its own device, while the caching test keeps one service and changes the
 * calendar under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.ServiceImpelementations;
using Xunit;
using static PrinoTra.Tests.TestDevice;

namespace PrinoTra.Tests
{
    /// <summary>
    /// The free-time scan of CalendarService over the phone's calendar and the saved working plan.
    /// </summary>
    public class FreeTimeScanTests
    {
        private static readonly DateTime Day = Today.AddDays(1);

        /// <summary>
        /// Answers every confirmation with false and shows nothing.
        /// </summary>
        private sealed class NoDialog : Prism.Services.Dialogs.IDialogService
        {
            public Task<bool> ConfirmAsync(string message) => Task.FromResult(false);
        }

        private static async Task<CalendarService> Service(TestDevice device)
        {
            return new CalendarService(await LoadSettings(), new NoDialog());
        }

        private static async Task<List<Event>> Scan(Settings settings, DateTime from, DateTime until, params object[] events)
        {
            using (var device = new TestDevice(settings, events))
            {
                // ToList runs inside the using block, so any deferred enumeration finishes before
                // the device is disposed.
                return (await (await Service(device)).CalculateSpareTime(from, until)).ToList();
            }
        }

        private static string[] Slots(IEnumerable<Event> events) =>
            events.Where(e => e.IsAvailable).Select(e => $"{e.Start:MM-dd HH:mm}-{e.End:HH:mm}").ToArray();

        /// <summary>
        /// Finds the exception year of the date, or adds one with empty inclusion and exclusion
        /// lists, so tests can add days to years the plan lacks.
        /// </summary>
        private static ExceptionYear YearOf(Settings settings, DateTime date)
        {
            var year = settings.ExceptionYears.FirstOrDefault(y => y.Year == date.Year);
            if (year == null) settings.ExceptionYears.Add(year = new ExceptionYear { Year = date.Year, Inclusions = new List<InclusionDay>(), Exclusions = new List<ExclusionDay>() });
            return year;
        }

        [Fact]
        public async Task WorkPeriodsBoundTheSlotsAndBusyEventsSplitThem()
        {
            // Worked case: each day gets 09:00-12:00 and 14:00-17:00, and a busy 10:00-11:00
            // leaves 09-10, 11-12 and 14-17. The busy event comes back once, carrying its
            // ExternalId.
            var plan = Plan(s => s.WeekDays.ForEach(d => { d.WorkHours.Add(Period(9, 12)); d.WorkHours.Add(Period(14, 17)); }));

            var events = await Scan(plan, Day, Day.GetEndOfDay(), Busy("dentist", Day.AddHours(10), Day.AddHours(11)));

            var day = $"{Day:MM-dd}";
            Assert.Equal(new[] { $"{day} 09:00-10:00", $"{day} 11:00-12:00", $"{day} 14:00-17:00" }, Slots(events));
            Assert.Equal("dentist", Assert.Single(events, e => !e.IsAvailable).ExternalId);
        }

        [Fact]
        public async Task SlotsStartNoEarlierThanTheSearchStart()
        {
            // A search starting at 10:30 clips the day's first slot to 10:30. With no current
            // calendar the scan returns nothing, not even busy events.
            var events = await Scan(Plan(), Day.AddHours(10).AddMinutes(30), Day.GetEndOfDay());

            Assert.Equal(new[] { $"{Day:MM-dd} 10:30-23:59" }, Slots(events));
            Assert.Empty(await Scan(Plan(s => s.CurrentCalendar = null), Day, Day.GetEndOfDay()));
        }

        [Fact]
        public async Task DaysOffAndWeeklyDaysOffHaveNoFreeTimeButOvertimeDaysDo()
        {
            DateTime dayOff = Day, weeklyDayOff = Day.AddDays(1), overtime = Day.AddDays(2);
            var plan = Plan(s =>
            {
                YearOf(s, dayOff).Exclusions.Add(new ExclusionDay { Date = dayOff });
                // DayOfWeek names are cut to three letters to match WeekDay.Value. The second and
                // third days both become weekly days off, and the overtime inclusion on the third
                // restores 10:00-12:00, the only slot of the three days.
                foreach (var date in new[] { weeklyDayOff, overtime }) s.WeekDays.Single(d => d.Value == date.DayOfWeek.ToString().Substring(0, 3)).IsExclusion = true;
                YearOf(s, overtime).Inclusions.Add(new InclusionDay { Date = overtime, WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod> { Period(10, 12) } });
            });

            var events = await Scan(plan, dayOff, overtime.GetEndOfDay());

            Assert.Equal(new[] { $"{overtime:MM-dd} 10:00-12:00" }, Slots(events));
        }

        [Fact]
        public async Task AllDayEventsTakeTheWholeDayUnlessIgnored()
        {
            // The event spans midnight to midnight and leaves no free time. With
            // IsIgnoreAllDayEvents set, the whole day is free from 00:00 to 23:59.
            var allDay = Busy("holiday", Day, Day.AddDays(1), allDay: true);

            Assert.Empty(Slots(await Scan(Plan(), Day, Day.GetEndOfDay(), allDay)));
            Assert.Equal(new[] { $"{Day:MM-dd} 00:00-23:59" }, Slots(await Scan(Plan(s => s.IsIgnoreAllDayEvents = true), Day, Day.GetEndOfDay(), allDay)));
        }

        [Fact]
        public async Task BusyEventSpanningDaysIsListedOnEachOfItsDays()
        {
            // A trip from 22:00 on the first day to 02:00 on the third is listed on all three
            // days. That leaves 00:00-22:00 on the first day, nothing on the second and
            // 02:00-23:59 on the third.
            var events = await Scan(Plan(), Day, Day.AddDays(2).GetEndOfDay(), Busy("trip", Day.AddHours(22), Day.AddDays(2).AddHours(2)));

            Assert.Equal(new[] { Day, Day.AddDays(1), Day.AddDays(2) }, events.Where(e => !e.IsAvailable).Select(e => e.Day).OrderBy(d => d));
            Assert.Equal(new[] { $"{Day:MM-dd} 00:00-22:00", $"{Day.AddDays(2):MM-dd} 02:00-23:59" }, Slots(events));
        }

        [Fact]
        public async Task ResultIsKeptForFiveMinutesUntilReset()
        {
            using (var device = new TestDevice(Plan()))
            {
                var service = await Service(device);
                // A free day is one slot. The second call still returns one slot although the
                // calendar now has a busy hour, because the earlier result is kept.
                Assert.Single(await service.CalculateSpareTime(Day, Day.GetEndOfDay()));
                await Task.Delay(200);
                device.WriteEvents(Busy("late", Day.AddHours(12), Day.AddHours(13)));

                Assert.Single(await service.CalculateSpareTime(Day, Day.GetEndOfDay()));
                service.ResetSpareTimeCalculationTime();
                // After ResetSpareTimeCalculationTime the scan reruns: 00:00-12:00, the busy
                // 12:00-13:00 and 13:00-23:59 make three events.
                Assert.Equal(3, (await service.CalculateSpareTime(Day, Day.GetEndOfDay())).Count());
            }
        }
    }
}
