/*
 * Integer codes for the settings manager's logging, split into three tables. Event groups run from
 * 1100 to 1122, log categories from 1130 to 1136, and event types are 1140 and 1141.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    internal static class EventGroups
    {
        /// <summary>
        /// Event group codes are consecutive from 1100, so a new group should take the next free
        /// number after 1122.
        /// </summary>
        public const int DeviceSettingsManagerInstance = 1100;
        public const int DeviceSettingsManager = 1101;
        public const int CreatingCustomSettings = 1102;
        public const int BaseSettingsNotFound = 1103;
        public const int DeletingCustomSettings = 1104;
        public const int CannotDeleteDefaultSettings = 1105;
        public const int CannotDeleteCurrentSettings = 1106;
        public const int CustomSettingsDeleted = 1107;
        public const int RegisterSettingsFactory = 1108;
        public const int UnregisterSettingsFactory = 1109;
        public const int DeviceSettingsListLoadError = 1110;
        public const int DeviceSettingsListLoaded = 1111;
        public const int ReadingSettings = 1112;
        public const int OverrideDefaultSettingsNotFound = 1113;
        public const int NoOverrideSettings = 1114;
        public const int OverrideSettingsLoaded = 1115;
        public const int SavingCustomSettings = 1116;
        public const int CustomSettingsSaved = 1117;
        public const int OverrideSettingsSaved = 1118;
        public const int ReadingDeviceSettings = 1119;
        public const int DeviceSettingsNotFound = 1120;
        public const int DeviceSettingsLoaded = 1121;
        public const int DefaultSettings = 1122;
    }

    /// <summary>
    /// This range starts at 1130, apart from the event groups, so no category shares a number with
    /// a group.
    /// </summary>
    internal static class LogCategories
    {
        public const int Startup = 1130;
        public const int Shutdown = 1131;
        public const int Error = 1132;
        public const int Saving = 1133;
        public const int Storing = 1134;
        public const int Loading = 1135;
        public const int Deleting = 1136;
    }

    internal static class EventType
    {
        /// <summary>
        /// Event types continue at 1140, again outside the ranges above.
        /// </summary>
        public const int LOADED_SETTINGS = 1140;
        public const int SAVED_SETTINGS = 1141;
    }
}
