using System.Collections.Generic;
using System.Threading.Tasks;
using PrinoTra.Models;

namespace PrinoTra.Services
{
    /// <summary>
    /// Reads and stores the user settings.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Returns the available languages
        /// </summary>
        /// <returns>list of available languages</returns>
        List<Language> GetAvailableLanguages();

        /// <summary>
        /// Initializes the application at startup
        /// </summary>
        Task InitializeApp();

        /// <summary>
        /// Returns the active user settings
        /// </summary>
        /// <returns></returns>
        Settings GetSettings();

        /// <summary>
        /// Returns the date until options
        /// </summary>
        /// <returns></returns>
        List<DateUntilOption> GetDateUntilOptions();

        /// <summary>
        /// Stores the settings
        /// </summary>
        Task SaveSettings();

        /// <summary>
        /// Clears all local settings
        /// </summary>
        Task ClearSettings();


        /// <summary>
        /// Returns the available common durations
        /// </summary>
        /// <returns></returns>
        List<CommonDuration> GetAllCommonDurations();

        /// <summary>
        /// Returns the selected common duration
        /// </summary>
        /// <returns></returns>
        CommonDuration GetSelectedCommonDuration();
    }
}
