/*
 * Wraps one excluded date, showing it as a long date in the current culture.
 */
using System;

namespace PrinoTra.Models
{
    public class ExclusionDay
    {
        public DateTime Date { get; set; }

        public override string ToString()
        {
            return Date.ToLongDateString();
        }

        public int Year
        {
            get { return Date.Year; }
        }
    }
}
