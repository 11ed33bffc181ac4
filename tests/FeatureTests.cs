/*
 * Drives the whole app end to end. Each test builds a TestDevice, optionally with a saved working
 * plan from Plan() and calendar events from Busy(). It starts the app with Start() and then taps,
 * enters text and switches tabs on the returned phone, checking the rendered screen text. Effects
 * outside the screen are checked in the device's saved settings, saved events and calendar file,
 * and some tests rewrite these mid-test to change what the app reads next. Every expected date is
 * computed from Today, so slots and headers are never fixed values.
 */
using System;
using System.Globalization;
using System.Linq;
using PrinoTra.Models;
using Xunit;
using static PrinoTra.Tests.TestDevice;

namespace PrinoTra.Tests
{
    /// <summary>
    /// One test for each thing the app does, each started as the example starts the app: new App()
    /// on the phone stand-in.
    /// </summary>
    public class FeatureTests
    {
        /// <summary>
        /// Dates are compared in this culture's long pattern through LongDate, matching the English
        /// screen text the tests expect before any language is changed.
        /// </summary>
        private static readonly CultureInfo English = new CultureInfo("en");
        /// <summary>
        /// Computed once from Today when the class is first used; every slot date these tests name
        /// is relative to it.
        /// </summary>
        private static readonly DateTime Tomorrow = Today.AddDays(1);

        /// <summary>Busy from the start of today until 10:00 tomorrow, so the closest slot is fixed.</summary>
        private static readonly object BusyUntilTomorrow = Busy("morning", Today, Tomorrow.AddHours(10));

        /// <summary>
        /// The "D" long date form in English, the form the search views print for a slot's day.
        /// </summary>
        private static string LongDate(DateTime date) => date.ToString("D", English);

        /// <summary>
        /// With no settings saved, the first tab is selected, every tab shows the configuration
        /// prompt instead of slots, and starting alone stores no calendar.
        /// </summary>
        [Fact]
        public void StartShowsTheTabsAndAsksForConfiguration()
        {
            using (var device = new TestDevice())
            {
                var phone = device.Start();
                var screen = phone.Screen();

                Assert.Contains("tabs: 1 Instant search [selected] | 2 Agenda | 3 Calendar", screen);
                Assert.Contains("Calendar and working plan are required", screen);
                Assert.Null(device.SavedSettings.CurrentCalendar);

                // Each tab shows the prompt from the main thread.
                var offMainThread = new System.Collections.Generic.List<string>();
                // The BindingContexts are read inside OnMain because the page tree belongs to the
                // main thread; each tab's view model is cast to INotifyPropertyChanged so its
                // changes can be watched.
                var tabs = phone.OnMain(() => Tabs().Children.Select(p => (System.ComponentModel.INotifyPropertyChanged)p.BindingContext).ToList());
                // Device.IsInvokeRequired is true only off the main thread, so any property name
                // recorded here is a change raised from a background thread. The lock guards the
                // list because such handlers may run on several threads at once.
                tabs.ForEach(t => t.PropertyChanged += (_, e) => { if (Xamarin.Forms.Device.IsInvokeRequired) lock (offMainThread) offMainThread.Add(e.PropertyName); });
                // The order 2, 3, 1 makes each tab load after the handlers are attached and ends
                // back on the first tab.
                foreach (var tab in new[] { 2, 3, 1 })
                {
                    phone.Tab(tab);
                    Assert.Contains("Calendar and working plan are required", phone.Screen());
                }
                Assert.Empty(offMainThread);
            }
        }

        /// <summary>
        /// The tabbed page is the last one of its type on the navigation stack, so pages pushed
        /// over it do not hide it. Callers reach it from the main thread through OnMain.
        /// </summary>
        private static Xamarin.Forms.TabbedPage Tabs() =>
            Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.OfType<Xamarin.Forms.TabbedPage>().Last();

        /// <summary>
        /// Worked case: BusyUntilTomorrow fills everything up to 10:00 tomorrow, and with Plan()'s
        /// hours the closest free slot runs tomorrow from 10:00 to 23:59.
        /// </summary>
        [Fact]
        public void InstantSearchShowsTheClosestSlotAndRefreshes()
        {
            using (var device = new TestDevice(Plan(), BusyUntilTomorrow))
            {
                var phone = device.Start();
                var screen = phone.Screen();
                Assert.Contains(LongDate(Tomorrow), screen);
                Assert.Contains("10:00 - 23:59", screen);

                // BusyUntilTomorrow is passed again with the new event so the calendar holds both.
                // A busy 10:00-12:00 moves the slot start to 12:00, which shows only after the
                // pull to refresh.
                device.WriteEvents(BusyUntilTomorrow, Busy("later", Tomorrow.AddHours(10), Tomorrow.AddHours(12)));
                phone.Tap("Pull to refresh");

                Assert.Contains("12:00 - 23:59", phone.Screen());
            }
        }

        /// <summary>
        /// IsShowOccupiedEvents makes the agenda list the busy event beside the free slots; tapping
        /// a slot opens the add page on that slot's date.
        /// </summary>
        [Fact]
        public void AgendaListsSlotsByDateAndOpensTheAddPage()
        {
            using (var device = new TestDevice(Plan(s => s.IsShowOccupiedEvents = true), BusyUntilTomorrow))
            {
                var phone = device.Start();
                phone.Tab(2);
                var screen = phone.Screen();
                Assert.Contains(LongDate(Tomorrow), screen);
                Assert.Contains("Busy morning", screen);

                phone.Tap("10:00 - 23:59");

                Assert.Contains("== Add appointment ==", phone.Screen());
                Assert.Contains(LongDate(Tomorrow), phone.Screen());
            }
        }

        [Fact]
        public void CalendarShowsTheMonthsFreeDaysAndOpensTheAddPage()
        {
            using (var device = new TestDevice(Plan(), BusyUntilTomorrow))
            {
                var phone = device.Start();
                phone.Tab(3);
                var screen = phone.Screen();
                // The header names the current month in the English "MMMM yyyy" pattern.
                Assert.Contains(Today.ToString("MMMM yyyy", English), screen);
                Assert.Contains("10:00 - 23:59", screen);

                phone.Tap("Create appointment");

                Assert.Contains("== Add appointment ==", phone.Screen());

                // A calendar store that can't be read ends the loading.
                phone.Back();
                // Text that isn't JSON in the calendar store makes the next refresh unable to read
                // it. IsLoading must still end false, read on the main thread from the current
                // tab's view model.
                System.IO.File.WriteAllText(device.CalendarsFile, "not json");
                phone.Tap("{Refresh}");
                Assert.False(phone.OnMain(() => ((ViewModels.Search.CalendarViewModel)Tabs().CurrentPage.BindingContext).IsLoading));
            }
        }

        [Fact]
        public void AddAppointmentCreatesTheEventAndRecalculates()
        {
            using (var device = new TestDevice(Plan(), BusyUntilTomorrow))
            {
                var phone = device.Start();
                // The add page opens from the closest slot, tomorrow at 10:00. With an empty
                // summary the form is refused, and the calendar still holds only the busy event.
                phone.Tap("Create appointment");
                phone.Tap("Add appointment");
                Assert.Contains("Summary is required", phone.Screen());
                Assert.Single(device.SavedEvents);

                // Fields are found by their shown values: the start 10:00 becomes 11:30 and the
                // duration 15 becomes 45 minutes.
                phone.Enter("10:00", "11:30");
                phone.Enter("15", "45");
                phone.Enter("Summary", "Review");
                phone.Tap("Add appointment");
                Assert.Contains("Appointment was created successfully.", phone.Screen());
                phone.Tap("alert: Ok");

                var created = device.SavedEvents.Single(e => (string)e["Name"] == "Review");
                // Worked numbers: a start of 11:30 is Tomorrow plus 11.5 hours, and adding 45
                // minutes gives an end of Tomorrow plus 12.25 hours, which is 12:15.
                Assert.Equal(Tomorrow.AddHours(11.5), (DateTime)created["Start"]);
                Assert.Equal(Tomorrow.AddHours(12.25), (DateTime)created["End"]);
                var screen = phone.Screen();
                // After the alert the app is back on the tabs and the scan has rerun: 10:00 -
                // 11:30 is now the closest slot, cut short by the new event.
                Assert.Contains("tabs: 1 Instant search", screen);
                Assert.Contains("10:00 - 11:30", screen);

                // A refused write is shown as such and the page stays.
                phone.Tap("Create appointment");
                phone.Enter("Summary", "Refused");
                // The store is edited as JSON in place, so only CanEditEvents of the first
                // calendar changes and everything else the app reads stays the same.
                var store = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(device.CalendarsFile));
                store["Calendars"][0]["CanEditEvents"] = false;
                System.IO.File.WriteAllText(device.CalendarsFile, store.ToString());
                phone.Tap("Add appointment");
                // The refusal names the calendar, leaves the add page open and writes no event.
                Assert.Contains("Calendar 'Work' is read-only.", phone.Screen());
                Assert.Contains("== Add appointment ==", phone.Screen());
                Assert.DoesNotContain(device.SavedEvents, e => (string)e["Name"] == "Refused");
            }
        }

        /// <summary>
        /// {Cogs}, {Tune} and {Refresh} are the toolbar icons. Coming back from settings or options
        /// still shows the same slot, while {Refresh} rereads the calendar and moves the slot to
        /// 12:00 once a busy 10:00-12:00 is added.
        /// </summary>
        [Fact]
        public void ToolbarOpensSettingsAndSearchOptions()
        {
            using (var device = new TestDevice(Plan(), BusyUntilTomorrow))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                Assert.Contains("== Settings ==", phone.Screen());
                phone.Back();
                phone.Tap("{Tune}");
                Assert.Contains("== Search options ==", phone.Screen());
                phone.Back();
                Assert.Contains("10:00 - 23:59", phone.Screen());

                device.WriteEvents(BusyUntilTomorrow, Busy("later", Tomorrow.AddHours(10), Tomorrow.AddHours(12)));
                phone.Tap("{Refresh}");
                Assert.Contains("12:00 - 23:59", phone.Screen());
            }
        }


        /// <summary>
        /// Each option tapped closes the options page back to the tabs, which is why {Tune} is
        /// tapped again before each one.
        /// </summary>
        [Fact]
        public void SearchOptionsAreSavedAndCloseThePage()
        {
            // A 30 minute duration exists but is not selected, so tapping "30 Minute" must mark it
            // selected in the saved settings.
            var plan = Plan(s => s.CommonDurations.Add(new CommonDuration { Minutes = 30 }));
            using (var device = new TestDevice(plan, BusyUntilTomorrow))
            {
                var phone = device.Start();
                phone.Tap("{Tune}");
                phone.Tap("Include occupied events");
                Assert.Contains("tabs:", phone.Screen());
                phone.Tap("{Tune}");
                phone.Tap("Ignore all day events");
                phone.Tap("{Tune}");
                phone.Tap("30 Minute");
                phone.Tap("{Tune}");
                phone.Tap("Next two months");

                var saved = device.SavedSettings;
                Assert.True(saved.IsShowOccupiedEvents);
                Assert.True(saved.IsIgnoreAllDayEvents);
                Assert.True(saved.CommonDurations.Single().IsSelectedInList);
                // "Next two months" is the option at index 1 of the date-until list.
                Assert.Equal(1, saved.SelectedDateUntilOptionIndex);
            }
        }

        /// <summary>
        /// Without a calendar, the start screen offers a plain Settings entry and the calendar item
        /// carries a warning icon. Once a calendar is saved, the settings page opens from {Cogs}
        /// with no warning.
        /// </summary>
        [Fact]
        public void SettingsMenuWarnsWhileNoCalendarIsChosen()
        {
            using (var device = new TestDevice())
            {
                var phone = device.Start();
                phone.Tap("Settings");
                Assert.Contains("Pick a calendar | {Exclamation}", phone.Screen());
            }
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                Assert.DoesNotContain("{Exclamation}", phone.Screen());
            }
        }

        /// <summary>
        /// Tapping Holidays stores nothing and adds no confirm button. Work is saved under the id
        /// "work", and its line is followed by an {Ok} button numbered 2.
        /// </summary>
        [Fact]
        public void CalendarSelectionSavesAnEditableCalendarOnly()
        {
            using (var device = new TestDevice())
            {
                var phone = device.Start();
                phone.Tap("Settings");
                phone.Tap("Pick a calendar");
                phone.Tap("Holidays");
                Assert.Null(device.SavedSettings.CurrentCalendar);
                Assert.DoesNotContain("{Ok}", phone.Screen());

                phone.Tap("Work");

                Assert.Equal("work", device.SavedSettings.CurrentCalendar.Id);
                Assert.Contains("Work | me@example.org\n  [2] button: {Ok}", phone.Screen());
            }
        }

        /// <summary>
        /// A day's editor offers a new period at 09:00 - 18:00, which is changed here to 07:00 -
        /// 08:30; the default 09:00 - 17:00 is then removed.
        /// </summary>
        [Fact]
        public void WorkingPlanEditsADaysPeriodsAndWorkingDaySwitch()
        {
            using (var device = new TestDevice())
            {
                var phone = device.Start();
                phone.Tap("Settings");
                phone.Tap("Working plan");
                Assert.Contains("Mon | Working hours: 09:00 - 17:00", phone.Screen());
                phone.Tap("Mon |");
                phone.Enter("time: 09:00", "07:00");
                phone.Enter("time: 18:00", "08:30");
                phone.Tap("{Ok}");
                Assert.Contains("07:00 - 08:30", phone.Screen());
                // Find gives the input number on the 09:00 - 17:00 line, and the input numbered
                // next removes that period, so the saved Monday keeps only 07:00 - 08:30.
                phone.Tap(Find(phone, "09:00 - 17:00") + 1);
                Assert.Equal("07:00 - 08:30", Monday(device).WorkHours.Single().ToString());

                // Switching the day off saves IsExclusion, and after going back the week list says
                // the day isn't worked.
                phone.Tap("switch: on");
                Assert.True(Monday(device).IsExclusion);
                phone.Back();
                Assert.Contains("Mon | You don't work", phone.Screen());
            }
        }

        /// <summary>
        /// Monday is matched by its three-letter Value, the form in which the plan stores week
        /// days.
        /// </summary>
        private static WeekDay Monday(TestDevice device) => device.SavedSettings.WeekDays.Single(d => d.Value == "Mon");

        /// <summary>The number of the first input whose line shows the text.</summary>
        private static int Find(Platform.Phone phone, string text) =>
            int.Parse(phone.Screen().Split('\n').First(l => l.Contains(text) && l.Contains("[")).Split('[', ']')[1]);

        /// <summary>
        /// A day off three days ahead is listed under a line holding its year and saved in that
        /// year's exclusions. {Cancel} removes it from both, and the year stays saved with an empty
        /// list.
        /// </summary>
        [Fact]
        public void DaysOffAreAddedListedByYearAndRemoved()
        {
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                phone.Tap("Days off");
                phone.Tap("Add day off");
                phone.Enter("date:", Today.AddDays(3).ToString("yyyy-MM-dd"));
                phone.Tap("button: OK");
                var screen = phone.Screen();
                Assert.Contains($"{Today.AddDays(3).Year}\n", screen);
                Assert.Contains(LongDate(Today.AddDays(3)), screen);
                Assert.Equal(Today.AddDays(3), device.SavedSettings.ExceptionYears.Single().Exclusions.Single().Date);

                phone.Tap("{Cancel}");

                Assert.DoesNotContain(LongDate(Today.AddDays(3)), phone.Screen());
                Assert.Empty(device.SavedSettings.ExceptionYears.Single().Exclusions);
            }
        }

        /// <summary>
        /// New overtime gets 09:00 - 17:00 as its default period. Cancelling that period in the
        /// day's page leaves the saved inclusion with no hours, shown as "No working hours", and
        /// {Cancel} on the list then removes the inclusion itself.
        /// </summary>
        [Fact]
        public void OvertimeIsAddedWithADefaultPeriodAndEditable()
        {
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                phone.Tap("Overtime");
                phone.Tap("Add overtime");
                phone.Enter("date:", Today.AddDays(4).ToString("yyyy-MM-dd"));
                phone.Tap("button: OK");
                Assert.Contains($"{LongDate(Today.AddDays(4))} | Working hours: 09:00 - 17:00", phone.Screen());

                phone.Tap(LongDate(Today.AddDays(4)));
                Assert.Contains($"== {LongDate(Today.AddDays(4))} ==", phone.Screen());
                phone.Tap("{Cancel}");
                phone.Back();

                Assert.Contains("No working hours", phone.Screen());
                Assert.Empty(device.SavedSettings.ExceptionYears.Single().Inclusions.Single().WorkHours);
                phone.Tap("{Cancel}");
                Assert.Empty(device.SavedSettings.ExceptionYears.Single().Inclusions);
            }
        }

        [Fact]
        public void CommonDurationsAreAddedThroughThePopupAndRemoved()
        {
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                phone.Tap("Common appointment durations");
                phone.Tap("Add duration");
                // The popup's entry is found by its shown value 5 and set to 20; confirming adds
                // one saved duration.
                phone.Enter("entry: 5", "20");
                phone.Tap("button: Ok");
                Assert.Contains("20 Minute", phone.Screen());
                Assert.Equal(20, device.SavedSettings.CommonDurations.Single().Minutes);

                phone.Tap("{Cancel}");

                Assert.DoesNotContain("20 Minute", phone.Screen());
                Assert.Empty(device.SavedSettings.CommonDurations);
            }
        }

        [Fact]
        public void LanguageSwitchesAtOnceAndReturnsToTheStart()
        {
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                phone.Tap("Language");
                // A text handed out again follows the language too.
                var settingsText = Resx.ResourceLoader.Instance["SETTINGS"];
                phone.Tap("Ελληνικά");
                Assert.Equal("Ρυθμίσεις", settingsText.Value);

                var screen = phone.Screen();
                Assert.Contains("tabs: 1 Άμεση αναζήτηση [selected] | 2 Ατζέντα | 3 Ημερολόγιο", screen);
                Assert.Equal("el", device.SavedSettings.Locale);
                // A fresh Start reads the saved locale "el", so the app comes up in Greek again.
                Assert.Contains("tabs: 1 Άμεση αναζήτηση", device.Start().Screen());
            }
        }

        /// <summary>
        /// Answering No keeps the saved calendar; answering Yes clears the settings and the start
        /// screen asks for configuration again.
        /// </summary>
        [Fact]
        public void ResetClearsTheSettingsAfterConfirmation()
        {
            using (var device = new TestDevice(Plan()))
            {
                var phone = device.Start();
                phone.Tap("{Cogs}");
                phone.Tap("Reset settings");
                phone.Tap("alert: No");
                Assert.Equal("work", device.SavedSettings.CurrentCalendar.Id);

                phone.Tap("Reset settings");
                phone.Tap("alert: Yes");

                Assert.Contains("Calendar and working plan are required", phone.Screen());
                Assert.Null(device.SavedSettings.CurrentCalendar);
            }
        }
    }
}
