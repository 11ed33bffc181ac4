/*
 * Tests the settings service and the configuration view models without the UI. LoadSettings reads
 * or seeds the settings file, and SaveSettings and ClearSettings write or delete it. The days-off,
 * overtime and durations view models change the shared Settings object and save it. The view
 * models get null where navigation and dialogs would go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.ServiceImpelementations;
using PrinoTra.ViewModels.Configuration;
using Xunit;
using static PrinoTra.Tests.TestDevice;

namespace PrinoTra.Tests
{
    /// <summary>
    /// Settings storage and the ordered lists kept in them: days off, overtime and durations.
    /// </summary>
    public class SettingsRulesTests
    {
        [Fact]
        public async Task FirstRunSeedsDefaultsThatSaveReloadAndClear()
        {
            using (var device = new TestDevice())
            {
                // The first load writes the defaults to a new file: no calendar, Agenda mode,
                // Saturday and Sunday off, and 09:00 - 17:00 on the other days.
                var service = await LoadSettings();
                Assert.True(File.Exists(device.SettingsFile));
                var settings = service.GetSettings();
                Assert.Null(settings.CurrentCalendar);
                Assert.Equal("Agenda", settings.SearchMode);
                Assert.Equal(new[] { "Sun", "Sat" }, settings.WeekDays.Where(d => d.IsExclusion).Select(d => d.Value));
                Assert.All(settings.WeekDays.Where(d => !d.IsExclusion), d => Assert.Equal("09:00 - 17:00", Assert.Single(d.WorkHours).ToString()));

                settings.IsShowOccupiedEvents = true;
                settings.CommonDurations.Add(new CommonDuration { Minutes = 30, IsSelectedInList = true });
                await service.SaveSettings();
                // A second LoadSettings reads the saved file back, so the flag and the selected 30
                // minute duration must survive the round trip.
                var reloaded = await LoadSettings();
                Assert.True(reloaded.GetSettings().IsShowOccupiedEvents);
                Assert.Equal(30, reloaded.GetSelectedCommonDuration().Minutes);

                // Clearing deletes the file, and the next load seeds the defaults again with the
                // flag off.
                await reloaded.ClearSettings();
                Assert.False(File.Exists(device.SettingsFile));
                Assert.False((await LoadSettings()).GetSettings().IsShowOccupiedEvents);
            }
        }

        [Fact]
        public async Task DaysOffAreKeptInOrderAndClashWithOvertime()
        {
            using (new TestDevice(Plan()))
            {
                var service = await LoadSettings();
                var daysOff = new DaysOffViewModel(null, service, new CalendarService(service, null));
                var overtime = new OvertimeViewModel(null, service, new CalendarService(service, null));
                // Worked case: +400, +3, +1, -1 and +3 again keep only +1, +3 and +400. The past
                // day and the repeat are dropped, and +400 falls in a later year, so the order
                // must also hold across years.
                var dates = new[] { Today.AddDays(400), Today.AddDays(3), Today.AddDays(1), Today.AddDays(-1), Today.AddDays(3) };
                foreach (var date in dates)
                {
                    daysOff.CurrentDate = date;
                    daysOff.AddCurrentDateAsDayOff();
                }

                var years = service.GetSettings().ExceptionYears;
                Assert.Equal(years.Select(y => y.Year).OrderBy(y => y), years.Select(y => y.Year));
                var expected = new[] { Today.AddDays(1), Today.AddDays(3), Today.AddDays(400) };
                Assert.Equal(expected, years.SelectMany(y => y.Exclusions).Select(e => e.Date));
                Assert.Equal(expected, daysOff.ExclusionDays.Select(e => e.Date));

                // Overtime on a day already off is refused even at 15:00, so the clash is decided
                // by date alone. Nothing is added and the validation shows.
                overtime.CurrentDate = Today.AddDays(3).AddHours(15);
                overtime.AddCurrentDateAsOvertime();
                Assert.True(overtime.IsValidationVisible);
                Assert.Empty(years.SelectMany(y => y.Inclusions ?? new List<InclusionDay>()));

                // The other way round, a day with overtime can't become a day off. The accepted
                // overtime carries the default 09:00 - 17:00 period.
                overtime.CurrentDate = Today.AddDays(2).AddHours(15);
                overtime.AddCurrentDateAsOvertime();
                daysOff.CurrentDate = Today.AddDays(2);
                daysOff.AddCurrentDateAsDayOff();
                Assert.False(overtime.IsValidationVisible);
                Assert.True(daysOff.IsValidationVisible);
                var added = Assert.Single(years.SelectMany(y => y.Inclusions ?? new List<InclusionDay>()));
                Assert.Equal("09:00 - 17:00", Assert.Single(added.WorkHours).ToString());
                Assert.DoesNotContain(Today.AddDays(2), years.SelectMany(y => y.Exclusions).Select(e => e.Date));
            }
        }

        [Fact]
        public async Task DurationsAreKeptInOrderWithoutRepeats()
        {
            using (var device = new TestDevice(Plan()))
            {
                var service = await LoadSettings();
                var durations = new CommonAppointmentDurationsViewModel(null, service);
                // Called first, as on opening the page, before any duration is added.
                durations.OnNavigatedTo(null);
                // Worked case: 30, 15, 60, 45, 30 and 0 leave 15, 30, 45 and 60 in both the view
                // and the saved settings. The repeated 30 and the 0 are dropped.
                foreach (var minutes in new[] { 30, 15, 60, 45, 30, 0 })
                {
                    durations.CurrentDuration = minutes;
                    durations.AddCurrentDuration();
                }

                Assert.Equal(new int?[] { 15, 30, 45, 60 }, durations.CommonDurations.Select(d => d.Minutes));
                Assert.Equal(new int?[] { 15, 30, 45, 60 }, device.SavedSettings.CommonDurations.Select(d => d.Minutes));
            }
        }
    }
}
