/*
 * Represents one calendar event as displayed on a given Day, with its start, end and availability.
 * Every computed property reads Start, End and Day on each access, so the derived text and
 * duration follow any later change to them.
 */
using System;
using PrinoTra.Resx;

namespace PrinoTra.Models
{
    public class Event
    {
        public DateTime Day { get; set; }
        public string ExternalId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsAvailable { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public bool IsDayEvent { get; set; }
        public bool IsMultyDayEvent
        {
            get
            {
                return !Helpers.IsSameDay(Start, End);
            }
        }
        public string EventDate
        {
            get
            {
                return Day.ToLongDateString();
            }
        }
        public string EventTime
        {
            get
            {
                // A star marks a start or end that falls on another date than Day, so an event
                // running from the day before shows its start time followed by *.
                var starIndicator = Helpers.IsSameDay(Day, Start) ? string.Empty : "*";
                var endIndicator = Helpers.IsSameDay(Day, End) ? string.Empty : "*";

                return $"{Start.ToString(Constants.ShortTimeFormat)}{starIndicator} - {End.ToString(Constants.ShortTimeFormat)}{endIndicator}";
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return End - Start;
            }
        }
    }
}
