using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Platform;
using PrinoTra.Models;
using PrinoTra.Resx;

// The app, Xamarin.Forms and the stand-ins keep process-wide state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PrinoTra.Tests
{
    /// <summary>
    /// A device folder of its own for one test: the phone's calendars ("work" editable, "holidays"
    /// read-only), their events and, when given, the app's saved settings.
    /// </summary>
    public sealed class TestDevice : IDisposable
    {
        public static readonly DateTime Today = DateTime.Today;
        private Phone phone;

        public TestDevice(Settings settings = null, params object[] events)
        {
            EnsureResourceLoader();
            Folder = Path.Combine(Path.GetTempPath(), "prinotra-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "local"));
            Environment.SetEnvironmentVariable("DEVICE_DATA", Folder);
            Environment.SetEnvironmentVariable("DEVICE_DENY", null);
            WriteEvents(events);
            if (settings != null) File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(settings));
        }

        public string Folder { get; }
        public string SettingsFile => Path.Combine(Folder, "local", "appSettings.json");
        public string CalendarsFile => Path.Combine(Folder, "calendars.json");

        /// <summary>Replaces the phone's events; the two calendars stay.</summary>
        public void WriteEvents(params object[] events)
        {
            var calendars = new[]
            {
                new { ExternalID = "work", Name = "Work", AccountName = "me@example.org", Color = "#3ACC6C", CanEditEvents = true },
                new { ExternalID = "holidays", Name = "Holidays", AccountName = "me@example.org", Color = "#FF6585", CanEditEvents = false }
            };
            File.WriteAllText(CalendarsFile, JsonConvert.SerializeObject(new { Calendars = calendars, Events = events }));
        }

        /// <summary>A busy event of the "work" calendar, as calendars.json holds it.</summary>
        public static object Busy(string id, DateTime start, DateTime end, bool allDay = false) =>
            new { CalendarID = "work", ExternalID = id, Name = "Busy " + id, Description = "", Start = start, End = end, AllDay = allDay };

        /// <summary>
        /// Settings with the "work" calendar chosen and every weekday a whole working day (no
        /// periods), so free time does not depend on the weekday the test runs on.
        /// </summary>
        public static Settings Plan(Action<Settings> change = null)
        {
            var settings = new Settings
            {
                CurrentCalendar = new Calendar { Id = "work", Summary = "Work", Description = "me@example.org" },
                SearchMode = "Agenda",
                Locale = "en",
                WeekDays = new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }
                    .Select(d => new WeekDay { Value = d, WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod>() }).ToList(),
                CommonDurations = new List<CommonDuration>(),
                ExceptionYears = new List<ExceptionYear>()
            };
            change?.Invoke(settings);
            return settings;
        }

        public static WorkPeriod Period(int fromHour, int toHour) =>
            new WorkPeriod { From = Today.AddHours(fromHour), To = Today.AddHours(toHour).AddSeconds(59) };

        public static void EnsureResourceLoader()
        {
            if (ResourceLoader.Instance == null) new ResourceLoader(new ResourceManager("PrinoTra.Resx.AppResources", typeof(App).Assembly));
        }

        /// <summary>The settings service as the app starts it, over this device's local storage.</summary>
        public static async System.Threading.Tasks.Task<ServiceImpelementations.SettingsService> LoadSettings()
        {
            EnsureResourceLoader();
            var service = new ServiceImpelementations.SettingsService(new ServiceImpelementations.HelperService());
            await service.InitializeApp();
            return service;
        }

        /// <summary>Starts the app as the example does and waits until it is idle.</summary>
        public Phone Start() => phone = Phone.Start(() => new App());

        public Settings SavedSettings => JsonConvert.DeserializeObject<Settings>(File.ReadAllText(SettingsFile));

        public JArray SavedEvents => (JArray)JObject.Parse(File.ReadAllText(CalendarsFile))["Events"];

        public void Dispose()
        {
            phone?.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
