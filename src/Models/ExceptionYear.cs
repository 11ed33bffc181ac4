/*
 * Groups the inclusion and exclusion days recorded for one calendar year.
 */
using System.Collections.Generic;

namespace PrinoTra.Models
{
    public class ExceptionYear
    {
        public int Year { get; set; }

        public List<InclusionDay> Inclusions { get; set; }
        public List<ExclusionDay> Exclusions { get; set; }
    }
}
