using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrinoTra.Models;

namespace PrinoTra.Services
{
    /// <summary>
    /// Access to the phone's calendars. Calendars are filtered by the user's settings, free periods
    /// come back as events within the requested range, and new appointments go into a calendar
    /// chosen by id. ResetSpareTimeCalculationTime is a separate call from CalculateSpareTime, so
    /// the reset happens only when a caller asks for it.
    /// </summary>
    public interface ICalendarService
    {
        /// <summary>
        /// Reads all available calendars and filters them as requested by the user in the settings.
        /// </summary>
        /// <returns></returns>
        Task<List<Calendar>> GetAndValidateAvailableCalendars();

        /// <summary>
        /// Resets the spare time calculation time.
        /// </summary>
        void ResetSpareTimeCalculationTime();

        /// <summary>
        /// Calculates the spare time within the given period.
        /// </summary>
        /// <param name="from">start of the period</param>
        /// <param name="until">end of the period</param>
        /// <returns>the spare time events</returns>
        Task<IEnumerable<Event>> CalculateSpareTime(DateTime from, DateTime until);

        /// <summary>
        /// Used to create an appointment in one of the calendars on the mobile phone.
        /// </summary>
        /// <param name="from">start of appointment</param>
        /// <param name="until">end of appointment</param>
        /// <param name="summary">new appointment title</param>
        /// <param name="description">new appointment description|message</param>
        /// <param name="calendarId">target calendar</param>
        Task CreateAppointment(DateTime from, DateTime until, string summary, string description, string calendarId);
    }
}
