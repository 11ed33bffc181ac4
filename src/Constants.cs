namespace PrinoTra
{
    /// <summary>
    /// Provides application-wide constants.
    /// </summary>
    public static class Constants
    {
        // default appointment duration in minutes
        public const int DefaultAppointmentDuration = 15;

        // default language
        public const string DefaultLanguage = "en";

        // time format used for label showing the 24h time format
        public const string ShortTimeFormat = "HH:mm";

        // key to store the flag of first initialization in the navigation parameter
        public const string NavigationParamWeekFirstLoad = "firstLoad";

        // key to store selected weekday in the navigation parameter
        public const string NavigationParamWeekDay = "weekDayValue";

        // key to store the inclusion date in the navigation parameter
        public const string NavigationParamInclusionDay = "inclusiondDateValue";

        // key to store a date with time in the navigation parameter
        public const string NavigationParamDateTime = "dateTime";
    }
}
