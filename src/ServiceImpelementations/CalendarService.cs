/*
 * Turns the device calendar chosen in settings into a list of busy events and free "availability"
 * blocks, and also lists the device calendars and adds new events to one. Each method that reaches
 * the device calendar first goes through RequestPermissionIfRequiredAsync and returns an empty
 * result, or adds nothing, when permission is not granted. CalculateSpareTime wraps
 * CalculateSpareTimeCore with a shared in-flight task and a five-minute result cache held in
 * fields, which ResetSpareTimeCalculationTime clears. The core walks the searched days minute by
 * minute, grows availability blocks inside the configured work hours, splits them at busy events,
 * and then trims and expands the result.
 */
using Plugin.Calendars;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.Services;

namespace PrinoTra.ServiceImpelementations
{
    public class CalendarService : ICalendarService
    {
        private ISettingsService settingsService;
        private IDialogService dialogService;
        /// <summary>
        /// The calculation that is running or ran last; CalculateSpareTime hands it out while it is
        /// not completed.
        /// </summary>
        private Task<IEnumerable<Event>> calculateSpareTimeTask;
        /// <summary>
        /// Result of the last calculation that completed without fault, served while the
        /// five-minute window is open.
        /// </summary>
        private IEnumerable<Event> recentEvents = new List<Event>();
        /// <summary>
        /// When the last calculation was started; null means no window is open, so the next call
        /// recalculates.
        /// </summary>
        private DateTime? previousSearchTimestamp;

        public CalendarService(ISettingsService settingsService, IDialogService dialogService)
        {
            this.settingsService = settingsService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// IsReadOnly and IsStale both mirror the device's CanEditEvents, so a calendar that cannot
        /// take events is flagged as both.
        /// </summary>
        public async Task<List<PrinoTra.Models.Calendar>> GetAndValidateAvailableCalendars()
        {
            PermissionStatus permissions = await RequestPermissionIfRequiredAsync();
            if (permissions != PermissionStatus.Granted) return new List<PrinoTra.Models.Calendar>();

            System.Collections.Generic.IList<Plugin.Calendars.Abstractions.Calendar> cals = await CrossCalendars.Current.GetCalendarsAsync();

            List<PrinoTra.Models.Calendar> calendars = new List<PrinoTra.Models.Calendar>();
            foreach (Plugin.Calendars.Abstractions.Calendar cal in cals)
            {
                calendars.Add(new PrinoTra.Models.Calendar
                {
                    Color = cal.Color,
                    Summary = cal.Name,
                    Description = cal.AccountName,
                    Id = cal.ExternalID,
                    IsReadOnly = !cal.CanEditEvents,
                    IsStale = !cal.CanEditEvents
                });
            }

            Settings settings = settingsService.GetSettings();
            if (settings.CurrentCalendar != null)
            {
                // Matching is by Id only; on a match the list's instance replaces the stored one
                // on the settings object, so both refer to the same selected item.
                PrinoTra.Models.Calendar currentCalendarInCalendarsList = calendars.FirstOrDefault(c => c.Id == settings.CurrentCalendar.Id);
                if (currentCalendarInCalendarsList != null)
                {
                    // Pre-selct Calendar:
                    settings.CurrentCalendar = currentCalendarInCalendarsList;
                    settings.CurrentCalendar.IsSelectedInList = true;
                    currentCalendarInCalendarsList.IsSelectedInList = true;
                }
                else
                {
                    // User has selected/Viewed some past calendars, that is not included in current ones (whether it is current or not).
                    settings.CurrentCalendar.IsReadOnly = true;
                    settings.CurrentCalendar.IsStale = true;
                    // The stored calendar is not among the device calendars, so it is appended
                    // after them, flagged read-only and stale, and the list still contains it.
                    calendars.Add(settings.CurrentCalendar);
                }
            }
            return calendars;
        }

        public void ResetSpareTimeCalculationTime()
        {
            previousSearchTimestamp = null;
        }

        /// <summary>
        /// Calls made while a task is running get that same task back, even if the range differs.
        /// Within five minutes of the last start, the cached events are returned and the from/until
        /// arguments are ignored. ResetSpareTimeCalculationTime or a failed calculation clears that
        /// window.
        /// </summary>
        public Task<IEnumerable<Event>> CalculateSpareTime(DateTime from, DateTime until)
        {
            if (calculateSpareTimeTask == null || calculateSpareTimeTask.IsCompleted)
            {

                // The window counts from the start of the last calculation, because the timestamp
                // is set before the task is created. Example: a calculation started at 10:00 gives
                // recentEvents to a call at 10:04, and a call at 10:05 recalculates.
                if (previousSearchTimestamp != null && DateTime.Now - previousSearchTimestamp < TimeSpan.FromMinutes(5)) return Task.FromResult(recentEvents);

                previousSearchTimestamp = DateTime.Now;
                calculateSpareTimeTask = CalculateSpareTimeCore(from, until);

                // A failed calculation keeps no result: the window is cleared so the next call
                // calculates again.
                calculateSpareTimeTask.ContinueWith(r => { if (r.IsFaulted) previousSearchTimestamp = null; else recentEvents = r.Result; });
            }
            return calculateSpareTimeTask;
        }

        /// <summary>
        /// Adds a timed, not all-day, event to the calendar with the given external id; returns
        /// without adding anything if permission is refused.
        /// </summary>
        public async Task CreateAppointment(DateTime from, DateTime until, string summary, string description, string calendarId)
        {
            PermissionStatus permissions = await RequestPermissionIfRequiredAsync();
            if (permissions != PermissionStatus.Granted) return;

            Plugin.Calendars.Abstractions.Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(calendarId);
            Plugin.Calendars.Abstractions.CalendarEvent newEvent = new Plugin.Calendars.Abstractions.CalendarEvent();

            newEvent.AllDay = false;
            newEvent.Name = summary;
            newEvent.Description = description;
            newEvent.Start = from;
            newEvent.End = until;

            await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, newEvent);
        }

        private async Task<IEnumerable<Event>> CalculateSpareTimeCore(DateTime from, DateTime until)
        {
            Settings appSettings = settingsService.GetSettings();
            // The search is widened to whole days; availability is later trimmed at from but not
            // at until, so blocks can run to the end of until's day.
            DateTime dateFromCompleteDay = from.GetStartOfDay();
            DateTime dateUntilCompleteDay = until.GetEndOfDay();
            // Without a chosen calendar there is nothing to search.
            if (appSettings.CurrentCalendar == null) return new List<Event>();
            string calendarId = appSettings.CurrentCalendar.Id;

            PermissionStatus permissions = await RequestPermissionIfRequiredAsync();
            if (permissions != PermissionStatus.Granted) return new List<Event>();

            Plugin.Calendars.Abstractions.Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(calendarId);
            IList<Plugin.Calendars.Abstractions.CalendarEvent> allEvents = await CrossCalendars.Current.GetEventsAsync(calendar, dateFromCompleteDay, dateUntilCompleteDay);

            IEnumerable<Event> events = allEvents.Select(ce => MapCrossCalendarEventToEvent(ce));
            if (appSettings.IsIgnoreAllDayEvents) events = events.Where(e => e.IsDayEvent == false);

            List<Event> orderedEvents = events.OrderBy(e => e.Start).ToList();

            DateTime currentTime = dateFromCompleteDay;

            List<Event> results = new List<Event>();
            // One step per minute with both ends included, about 1,440 steps per day, and each
            // step filters the whole event list.
            while (currentTime <= dateUntilCompleteDay)
            {
                // Strict comparisons: an event covers only the minutes after its start and before
                // its end. A 9:00–10:00 meeting is first seen, and added to results, at 9:01.
                List<Event> actualEvents = orderedEvents.Where(e => e.Start < currentTime && currentTime < e.End).ToList();
                int actualEventsCount = actualEvents.Count;

                foreach (Event ev in actualEvents)
                {
                    // Busy events are added once each, deduplicated by ExternalId; while one is
                    // the last result, GetLastAvailabilityEvent returns null and the next free
                    // minute opens a new block.
                    if (!results.Any(e => e.ExternalId == ev.ExternalId)) results.Add(ev);
                    if (currentTime > ev.End) orderedEvents.Remove(ev);
                }
                IEnumerable<Event> eventsStartingOnCurrentTime = orderedEvents.Where(e => e.Start == currentTime);
                IEnumerable<Event> eventsEndingOnCurrentTime = orderedEvents.Where(e => e.End == currentTime);

                // A minute is free when no event covers it, unless one event ends exactly as
                // another starts. With meetings 9:00–10:00 and 10:00–11:00, 10:00 is not free,
                // while 9:00, a start only, is free and ends the block before it.
                if (actualEventsCount == 0 && (eventsEndingOnCurrentTime.Count() == 0 || eventsStartingOnCurrentTime.Count() == 0))
                {
                    // When Helpers.IsInclusionYearDateAndTime accepts the minute, that
                    // InclusionDay's work hours apply; otherwise, unless Helpers.IsExcludedDay,
                    // the weekday's work hours do.
                    if (Helpers.IsInclusionYearDateAndTime(currentTime, appSettings))
                    {
                        InclusionDay inclusionDay = currentTime.GetInclusionYearDay(appSettings);
                        // A null WorkHours is replaced on the settings object itself; an empty
                        // list makes the whole day count as working time.
                        if (inclusionDay.WorkHours == null) inclusionDay.WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod>();
                        List<WorkPeriod> inclusionWorkHours = inclusionDay.WorkHours.ToList();
                        if (inclusionWorkHours.Count == 0)
                        {
                            inclusionWorkHours.Add(new WorkPeriod { From = currentTime.GetStartOfDay(), To = currentTime.GetEndOfDay() });
                        }
                        if (IsInWorkingHours(currentTime, inclusionWorkHours))
                        {
                            Event lastEvent = GetLastAvailabilityEvent(results);
                            if (lastEvent == null)
                            {
                                results.Add(CreateNewAvailabilityEvent(currentTime));
                            }
                            else
                            {
                                // Extend only within the same day and the same work period.
                                // Example: with periods 9–12 and 13–17 and a block ending at
                                // 12:00, 13:00 opens a new block instead of bridging the gap.
                                if (IsSameWorkingPeriod(currentTime, lastEvent.End, inclusionWorkHours))
                                {
                                    lastEvent.End = currentTime;
                                }
                                else
                                {
                                    results.Add(CreateNewAvailabilityEvent(currentTime));
                                }
                            }
                        }
                    }
                    else if (!Helpers.IsExcludedDay(currentTime, appSettings))
                    {
                        WeekDay weekDay = currentTime.GetWeekDay(appSettings);
                        if (weekDay.WorkHours == null) weekDay.WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod>();
                        // Same rules as the inclusion-day branch: null is replaced in settings and
                        // an empty list means the whole day.
                        List<WorkPeriod> workingHours = weekDay.WorkHours.ToList();
                        if (workingHours.Count == 0)
                        {
                            workingHours.Add(new WorkPeriod { From = currentTime.GetStartOfDay(), To = currentTime.GetEndOfDay() });
                        }
                        if (IsInWorkingHours(currentTime, workingHours))
                        {
                            Event lastEvent = GetLastAvailabilityEvent(results);
                            if (lastEvent == null)
                            {
                                results.Add(CreateNewAvailabilityEvent(currentTime));
                            }
                            else
                            {
                                if (IsSameWorkingPeriod(currentTime, lastEvent.End, workingHours))
                                {
                                    lastEvent.End = currentTime;
                                }
                                else
                                {
                                    results.Add(CreateNewAvailabilityEvent(currentTime));
                                }
                            }
                        }

                    }

                }

                currentTime = currentTime.AddMinutes(1);
            }

            // A block that began before from and runs past it is cut to start at from; from 10:30
            // turns 8:00–12:00 into 10:30–12:00.
            var alreadyStartedAvailableEvents = results.Where(e => e.IsAvailable && e.Start < from && from < e.End).ToList();
            alreadyStartedAvailableEvents.ForEach(e => e.Start = from);

            // Drops zero-length entries, such as a block opened and never extended, and
            // availability still starting before from, that is, blocks ending at or before it;
            // busy events before from are kept.
            results = results.Where(e => e.Start != e.End && (!e.IsAvailable || (e.IsAvailable && e.Start >= from))).ToList();
            List<Event> multidayEvents = results.Where(e => !e.IsAvailable && e.IsMultyDayEvent).ToList();
            multidayEvents.ForEach(multidayEvent =>
            {
                // Each further day of a multi-day busy event gets a copy with that Day but the
                // original Start and End, so the copies sort next to their source.
                List<DateTime> dates = Helpers.GetDatesOfPeriod(multidayEvent.Start.AddDays(1), multidayEvent.End);
                foreach (DateTime date in dates)
                {
                    results.Add(Clone(multidayEvent, date));
                }
            });
            return results.OrderBy(r => r.Start);
        }

        /// <summary>
        /// Returns the last result only when it is an availability block; null for an empty list or
        /// when a busy event was appended last.
        /// </summary>
        private Event GetLastAvailabilityEvent(List<Event> events)
        {
            if (events == null || events.Count() == 0) return null;

            Event last = events.Last();
            if (!last.IsAvailable) return null;
            return last;
        }

        /// <summary>
        /// True only when both times fall on the same day and inside one and the same work period.
        /// </summary>
        private bool IsSameWorkingPeriod(DateTime timeA, DateTime timeB, List<WorkPeriod> workingHours)
        {
            if (!timeA.IsSameDay(timeB)) return false;
            foreach (WorkPeriod wp in workingHours)
            {
                if (timeA.IsInWorkingHours(wp) && timeB.IsInWorkingHours(wp)) return true;
            }
            return false;
        }

        /// <summary>
        /// A block starts with zero length and grows as later minutes move End; its new GUID keeps
        /// it out of the busy-event dedupe.
        /// </summary>
        private Event CreateNewAvailabilityEvent(DateTime startTime)
        {
            return new Event()
            {
                ExternalId = Guid.NewGuid().ToString(),
                IsAvailable = true,
                IsDayEvent = false,
                Day = startTime.GetStartOfDay(),
                Start = startTime,
                End = startTime,
                Summary = "---"
            };
        }

        private bool IsInWorkingHours(DateTime currentTime, List<WorkPeriod> workHours)
        {
            return workHours.Any(p => currentTime.IsInWorkingHours(p));
        }

        /// <summary>
        /// On refusal the user is asked through a confirm dialog; confirming repeats the whole
        /// check and request, so this repeats until permission is granted or the user declines, and
        /// then the refused status is returned.
        /// </summary>
        private async Task<PermissionStatus> RequestPermissionIfRequiredAsync()
        {
            PermissionStatus currentStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
            if (currentStatus == PermissionStatus.Granted) return PermissionStatus.Granted;

            Dictionary<Permission, PermissionStatus> newPermissions = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
            PermissionStatus calPermissionStatus = PermissionStatus.Unknown;
            newPermissions.TryGetValue(Permission.Calendar, out calPermissionStatus);

            if (calPermissionStatus != PermissionStatus.Granted)
            {
                bool dialogResult = await dialogService.ConfirmAsync("You have to grant permissions to Calendar");
                if (dialogResult)
                {
                    return await RequestPermissionIfRequiredAsync();
                }
            }
            return calPermissionStatus;
        }

        private Event MapCrossCalendarEventToEvent(Plugin.Calendars.Abstractions.CalendarEvent crossEntity)
        {
            Event spareEvent = new Event();
            spareEvent.ExternalId = crossEntity.ExternalID;
            spareEvent.IsDayEvent = crossEntity.AllDay;
            // All-day events cover whole days: the device End is moved back one day before taking
            // its end of day. Start 3rd 00:00 and End 4th 00:00 map to the whole of the 3rd.
            spareEvent.Start = spareEvent.IsDayEvent ? crossEntity.Start.GetStartOfDay() : crossEntity.Start;
            spareEvent.End = spareEvent.IsDayEvent ? crossEntity.End.AddDays(-1).GetEndOfDay() : crossEntity.End;
            spareEvent.Description = crossEntity.Description;
            spareEvent.IsAvailable = false;
            spareEvent.Summary = crossEntity.Name;
            spareEvent.Day = spareEvent.Start.GetStartOfDay();
            return spareEvent;
        }
        /// <summary>
        /// Start and End are kept and only Day changes; the ExternalId gets "@" and a new GUID so
        /// each copy has its own id.
        /// </summary>
        private Event Clone(Event source, DateTime newDay)
        {
            Event clonedEvent = new Event();
            clonedEvent.Day = newDay;
            clonedEvent.Description = source.Description;
            clonedEvent.End = source.End;
            clonedEvent.IsAvailable = source.IsAvailable;
            clonedEvent.IsDayEvent = source.IsDayEvent;
            clonedEvent.Start = source.Start;
            clonedEvent.Summary = source.Summary;
            clonedEvent.ExternalId = source.ExternalId + "@" + Guid.NewGuid().ToString();
            return clonedEvent;
        }

    }
}
