/*
 * Loads, repairs, exposes and saves the app's Settings as JSON in PCLStorage local storage.
 * InitializeApp must finish first; until then, every getter throws. On first run it copies the
 * embedded appSettings.json to local storage; otherwise it reads the local copy. Both paths apply
 * the stored locale and replace null lists. Getters hand out the shared in-memory objects, so
 * edits reach disk only through SaveSettings.
 */
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.Services;

namespace PrinoTra.ServiceImpelementations
{
    public class SettingsService : ISettingsService
    {
        private Assembly assembly = typeof(SettingsService).GetTypeInfo().Assembly;
        private const string appSettingsFilename = "appSettings.json";
        /// <summary>
        /// Stands for any duration; it never enters the stored CommonDurations list, so it is never
        /// saved.
        /// </summary>
        private CommonDuration anyDuration = new CommonDuration
        {
            Minutes = null
        };

        private Settings appSettings;
        private List<DateUntilOption> dateUntilOptions;
        private List<Language> availableLanguages;

        private IHelperService helperService;

        public SettingsService(IHelperService helperService)
        {
            this.helperService = helperService;
        }

        public List<CommonDuration> GetAllCommonDurations()
        {
            if (appSettings == null) throw new Exception("Not properly initialized");

            // Each call builds a fresh list with the any entry first. If nothing is selected, the
            // any entry gets selected: stored 15 and 30, both unselected, give any, 15, 30 with
            // any selected.
            var commonDurations = new List<CommonDuration>() { anyDuration };
            commonDurations.AddRange(appSettings.CommonDurations);
            if (!commonDurations.Any(c => c.IsSelectedInList)) anyDuration.IsSelectedInList = true;

            commonDurations.ForEach(cd => cd.FillName());
            return commonDurations;
        }

        public CommonDuration GetSelectedCommonDuration()
        {
            if (appSettings == null) throw new Exception("Not properly initialized");

            // Only stored durations are checked for selection; the any entry is the fallback.
            return appSettings.CommonDurations.FirstOrDefault(cd => cd.IsSelectedInList) ?? anyDuration;
        }

        public Settings GetSettings()
        {
            if (appSettings == null) throw new Exception("Not properly initialized");
            return appSettings;
        }

        public List<DateUntilOption> GetDateUntilOptions()
        {
            if (dateUntilOptions == null) throw new Exception("Not properly initialized");
            return dateUntilOptions;
        }

        public List<Language> GetAvailableLanguages()
        {
            if (availableLanguages == null) throw new Exception("Not properly initialized");
            return availableLanguages;
        }

        public async Task InitializeApp()
        {
            bool isFirstRun = false;
            // Only NotFound counts as first run; any other existence result takes the read branch.
            var existsInLocalResult = await FileSystem.Current.LocalStorage.CheckExistsAsync(appSettingsFilename);
            if (existsInLocalResult == ExistenceCheckResult.NotFound)
            {
                isFirstRun = true;
                // The resource name is the assembly name plus the file name; a null stream makes
                // the StreamReader constructor throw.
                var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.appSettings.json");
                string jsonString;
                using (var strm = new System.IO.StreamReader(stream))
                {
                    jsonString = strm.ReadToEnd();
                }
                appSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<Settings>(jsonString);
                SetLanguage(appSettings.Locale);
                SanitizeAppSettings(isFirstRun);
                // The sanitized settings are written, not the raw embedded text, so filled-in
                // defaults persist.
                var serializedSettings = Newtonsoft.Json.JsonConvert.SerializeObject(appSettings);
                var fileLocal = await FileSystem.Current.LocalStorage.CreateFileAsync(appSettingsFilename, CreationCollisionOption.ReplaceExisting);
                await fileLocal.WriteAllTextAsync(serializedSettings);
            }
            else
            {
                var file = await FileSystem.Current.LocalStorage.GetFileAsync(appSettingsFilename);
                var jsonString = await file.ReadAllTextAsync();
                appSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<Settings>(jsonString);
                SetLanguage(appSettings.Locale);
                SanitizeAppSettings(isFirstRun);
            }
            // Loaded last, so GetDateUntilOptions still throws if an earlier step failed.
            dateUntilOptions = helperService.GetDateUntilOptions();
        }

        private void SetLanguage(string locale)
        {
            availableLanguages = helperService.GetAvailableLanguages();
            availableLanguages.ForEach(l => l.IsSelectedInList = false);
            if (locale != "en")
            {
                // The locale must match exactly one language Value; with no match, lang is null
                // and the next line throws. A null Locale also lands in this branch.
                var lang = availableLanguages.SingleOrDefault(l => l.Value == locale);
                lang.IsSelectedInList = true;
                var cultureInfo = Helpers.GetCultureInfo(locale);
                PrinoTra.Resx.ResourceLoader.Instance.SetCultureInfo(cultureInfo);
            }
            else
            {
                var lang = availableLanguages.Single(l => l.Value == "en");
                lang.IsSelectedInList = true;
                var cultureInfo = Helpers.GetCultureInfo("en");
                PrinoTra.Resx.ResourceLoader.Instance.SetCultureInfo(cultureInfo);
            }
        }

        public async Task SaveSettings()
        {
            var serializedSettings = Newtonsoft.Json.JsonConvert.SerializeObject(appSettings);
            var fileLocal = await FileSystem.Current.LocalStorage.CreateFileAsync(appSettingsFilename, CreationCollisionOption.ReplaceExisting);
            await fileLocal.WriteAllTextAsync(serializedSettings);
        }

        /// <summary>
        /// Removing the file makes the next InitializeApp take the first-run path; in-memory
        /// settings are left untouched.
        /// </summary>
        public async Task ClearSettings()
        {
            var file = await FileSystem.Current.LocalStorage.GetFileAsync(appSettingsFilename);
            await file.DeleteAsync();
        }

        /// <summary>
        /// Replaces null parts of freshly loaded settings so getters and bindings can assume
        /// non-null lists, and attaches work-hours change handlers once per load.
        /// </summary>
        private void SanitizeAppSettings(bool isFirstRun)
        {
            // Only a missing WeekDays list gets defaults; an empty list is kept.
            if (appSettings.WeekDays == null) appSettings.WeekDays = helperService.GetDefaultWeekDays(isFirstRun);
            appSettings.WeekDays.ForEach(wd =>
            {
                if (wd.WorkHours == null) wd.WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod>();
                wd.RegisterWorkHoursCollectionChanged();
            });
            if (appSettings.CommonDurations == null) appSettings.CommonDurations = new List<CommonDuration>();
            if (appSettings.ExceptionYears == null) appSettings.ExceptionYears = new List<ExceptionYear>();
            appSettings.ExceptionYears.ForEach(y =>
            {
                if (y.Inclusions == null) y.Inclusions = new List<InclusionDay>();
                y.Inclusions.ForEach(i =>
                {
                    if (i.WorkHours == null) i.WorkHours = new System.Collections.ObjectModel.ObservableCollection<WorkPeriod>();
                    // Registration follows the null check because attaching the handler to a null
                    // collection throws.
                    i.RegisterWorkHoursCollectionChanged();
                });
            });
            // A blank or whitespace SearchMode falls back to the helper's first search mode.
            if (string.IsNullOrWhiteSpace(appSettings.SearchMode)) appSettings.SearchMode = helperService.GetSearchModes()[0];
        }
    }
}
