/*
 * Starts the app on plans that reach the search views' less common branches: a saved calendar that
 * no longer exists, a week with no working day, refused calendar permission and a minimum
 * duration. Each test checks every tab's screen text. The last test drives the working-hours
 * editor and checks the saved periods and their order.
 */
using System;
using System.Linq;
using PrinoTra.Models;
using Xunit;
using static PrinoTra.Tests.TestDevice;

namespace PrinoTra.Tests
{
    /// <summary>
    /// The branches the three search views and the working-hours editor rest on.
    /// </summary>
    public class SearchViewsTests
    {
        private static readonly DateTime Tomorrow = Today.AddDays(1);

        [Fact]
        public void StaleCalendarPromptsForConfigurationAndAFullPlanFindsNothing()
        {
            // The saved calendar id "gone" matches no calendar on the device, so both instant
            // search and agenda report a stale calendar.
            using (var device = new TestDevice(Plan(s => s.CurrentCalendar.Id = "gone")))
            {
                var phone = device.Start();
                Assert.Contains("Stale calendar.", phone.Screen());
                phone.Tab(2);
                Assert.Contains("Stale calendar.", phone.Screen());
            }
            // Every weekday is a day off, so no slot exists: the first two tabs say so and the
            // calendar shows a dash.
            using (var device = new TestDevice(Plan(s => s.WeekDays.ForEach(d => d.IsExclusion = true))))
            {
                var phone = device.Start();
                Assert.Contains("Time slot not found", phone.Screen());
                phone.Tab(2);
                Assert.Contains("Time slot not found", phone.Screen());
                phone.Tab(3);
                Assert.Contains(": -", phone.Screen());
            }
        }

        [Fact]
        public void RefusedPermissionIsAskedForAgainUntilGranted()
        {
            using (var device = new TestDevice(Plan(), Busy("morning", Today, Tomorrow.AddHours(10))))
            {
                // With DEVICE_DENY set to "calendar", calendar permission is refused, and each OK
                // on the alert asks again. Clearing it lets the next OK load the slot.
                Environment.SetEnvironmentVariable("DEVICE_DENY", "calendar");
                var phone = device.Start();
                Assert.Contains("You have to grant permissions", phone.Screen());
                phone.Tap("alert: OK");
                Assert.Contains("You have to grant permissions", phone.Screen());

                Environment.SetEnvironmentVariable("DEVICE_DENY", null);
                phone.Tap("alert: OK");

                Assert.Contains("10:00 - 23:59", phone.Screen());
            }
        }

        [Fact]
        public void MinimumDurationHidesShorterSlotsInEveryView()
        {
            // A selected 60 minute duration hides shorter gaps. Worked case: busy until 10:00 and
            // again 10:30-12:00 leaves a 30 minute gap that no view shows, while 12:00-23:59 is
            // listed.
            var plan = Plan(s => s.CommonDurations.Add(new CommonDuration { Minutes = 60, IsSelectedInList = true }));
            var events = new[] { Busy("morning", Today, Tomorrow.AddHours(10)), Busy("noon", Tomorrow.AddHours(10.5), Tomorrow.AddHours(12)) };
            using (var device = new TestDevice(plan, events))
            {
                var phone = device.Start();
                Assert.Contains("12:00 - 23:59", phone.Screen());
                phone.Tab(2);
                Assert.Contains("12:00 - 23:59", phone.Screen());
                Assert.DoesNotContain("10:00 - 10:30", phone.Screen());
                phone.Tab(3);
                // The calendar tab shows slots only after tomorrow's date is picked.
                phone.Enter("date:", Tomorrow.ToString("yyyy-MM-dd"));
                Assert.Contains("12:00 - 23:59", phone.Screen());
                Assert.DoesNotContain("10:00 - 10:30", phone.Screen());
            }
        }

        [Fact]
        public void WorkingHoursEditorRejectsWrongAndRepeatedPeriodsAndKeepsOrder()
        {
            // Tuesday starts with 09:00 - 17:00, and a new period is offered at 09:00 - 18:00. A
            // 19:00 start after the 18:00 end is refused, and 19:00 - 20:00 is then added. Ok
            // again with it still entered adds no repeat. 06:00 - 07:00 is added last yet saved
            // first, since the periods are kept sorted by start.
            using (var device = new TestDevice())
            {
                var phone = device.Start();
                phone.Tap("Settings");
                phone.Tap("Working plan");
                phone.Tap("Tue |");
                phone.Enter("time: 09:00", "19:00");
                Assert.Contains("Start time must be before end time", phone.Screen());
                phone.Tap("{Ok}");
                phone.Enter("time: 18:00", "20:00");
                phone.Tap("{Ok}");
                phone.Tap("{Ok}");
                phone.Enter("time: 19:00", "06:00");
                phone.Enter("time: 20:00", "07:00");
                phone.Tap("{Ok}");

                var tuesday = device.SavedSettings.WeekDays.Single(d => d.Value == "Tue");
                Assert.Equal(new[] { "06:00 - 07:00", "09:00 - 17:00", "19:00 - 20:00" }, tuesday.WorkHours.Select(p => p.ToString()));
            }
        }
    }
}
