// Stand-in for Plugin.Calendars: the phone's calendar store is <device>/calendars.json, where <device>
// is $DEVICE_DATA (read on every call) or a "device" folder under the local application data.
// Dates are kept as local wall-clock times ("2026-12-15T10:00:00"), never shifted between zones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    /// <summary>
    /// Keeps the phone's calendars and events in one JSON file: every call takes a single
    /// process-wide lock and reads the whole file, and an add or update writes it all back. A
    /// missing file, or one whose contents deserialize to null, counts as no calendars and no
    /// events. Each event records its calendar's ExternalID in CalendarID, which JsonProperty keeps
    /// in the file although it is internal. Returned objects are freshly read, so changing them
    /// alters nothing stored until an event is saved.
    /// </summary>
    public class Calendar
    {
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string AccountName { get; set; }
        public string Color { get; set; }
        public bool CanEditEvents { get; set; }
    }

    public class CalendarEvent
    {
        [JsonProperty] internal string CalendarID { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
    }
}

namespace Plugin.Calendars
{
    public class CrossCalendars
    {
        private static readonly object gate = new object();
        private static readonly JsonSerializerSettings json = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
        };

        public static CrossCalendars Current { get; } = new CrossCalendars();

        private class Store
        {
            public List<Calendar> Calendars { get; set; } = new List<Calendar>();
            public List<CalendarEvent> Events { get; set; } = new List<CalendarEvent>();
        }

        private static string StorePath
        {
            get
            {
                return DeviceFolder.Combine("calendars.json");
            }
        }

        private static Store Load()
        {
            var path = StorePath;
            return (File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path), json) : null) ?? new Store();
        }

        private static void Save(Store store)
        {
            var path = StorePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(store, json));
        }

        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            lock (gate)
                return Task.FromResult<IList<Calendar>>(Load().Calendars);
        }

        public Task<Calendar> GetCalendarByIdAsync(string externalId)
        {
            lock (gate)
                return Task.FromResult(Load().Calendars.FirstOrDefault(c => c.ExternalID == externalId));
        }

        // Events of the calendar that overlap [start, end).
        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
        {
            if (calendar == null) throw new ArgumentNullException(nameof(calendar));
            lock (gate)
            {
                var events = Load().Events
                    .Where(e => e.CalendarID == calendar.ExternalID && e.Start < end && (e.End > start || e.Start >= start))
                    .ToList();
                return Task.FromResult<IList<CalendarEvent>>(events);
            }
        }

        // A new event gets a fresh ExternalID; one with an ExternalID replaces the stored one.
        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (calendar == null) throw new ArgumentNullException(nameof(calendar));
            if (calendarEvent == null) throw new ArgumentNullException(nameof(calendarEvent));
            lock (gate)
            {
                var store = Load();
                var target = store.Calendars.FirstOrDefault(c => c.ExternalID == calendar.ExternalID)
                    ?? throw new ArgumentException($"No calendar with id '{calendar.ExternalID}'.");
                if (!target.CanEditEvents) throw new UnauthorizedAccessException($"Calendar '{target.Name}' is read-only.");

                calendarEvent.CalendarID = target.ExternalID;
                if (string.IsNullOrEmpty(calendarEvent.ExternalID))
                {
                    calendarEvent.ExternalID = Guid.NewGuid().ToString("N");
                    store.Events.Add(calendarEvent);
                }
                else
                {
                    var index = store.Events.FindIndex(e => e.ExternalID == calendarEvent.ExternalID);
                    if (index < 0) throw new ArgumentException($"No event with id '{calendarEvent.ExternalID}'.");
                    store.Events[index] = calendarEvent;
                }
                Save(store);
            }
            return Task.CompletedTask;
        }
    }
}
