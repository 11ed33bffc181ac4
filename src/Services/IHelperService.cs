using System.Collections.Generic;
using PrinoTra.Models;

namespace PrinoTra.Services
{
    /// <summary>
    /// Provides lists used to create the configuration settings data.
    /// </summary>
    public interface IHelperService
    {
        /// <summary>
        /// Returns the workweek day definitions.
        /// </summary>
        /// <param name="forceInitialize">true, to initialize the weekdays again</param>
        /// <returns></returns>
        List<WeekDay> GetDefaultWeekDays(bool forceInitialize);

        /// <summary>
        /// Returns the available search modes
        /// </summary>
        /// <returns></returns>
        List<string> GetSearchModes();

        /// <summary>
        /// Returns the date until options
        /// </summary>
        /// <returns></returns>
        List<DateUntilOption> GetDateUntilOptions();

        /// <summary>
        /// Returns the available language options
        /// </summary>
        /// <returns></returns>
        List<Language> GetAvailableLanguages();
    }
}
