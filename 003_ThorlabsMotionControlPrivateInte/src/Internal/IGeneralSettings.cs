/*
 * Internal contract: load and save settings, each returning a bool, and log into an
 * EventLogDataItem.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    internal interface IGeneralSettings
    {
        bool LoadSettings();
        bool SaveSettings();
        void LogSettings(EventLogDataItem loggingCollection);
    }
}
