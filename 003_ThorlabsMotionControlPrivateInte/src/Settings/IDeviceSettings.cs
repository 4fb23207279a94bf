/*
 * Contract for a settings object: clone it for a given details state, read and write its XML, read
 * override XML, write override XML given a default DeviceSettings, and log it.
 */
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// DeviceSettings instance access provider.
    /// </summary>
    public interface IDeviceSettings
    {
        DeviceSettings Clone(DeviceSettingsDetails settingsState);

        DeviceSettingsDetails DeviceSettingsDetails {get; set;}
        void ReadSettings(XmlElement element);
        void WriteSettings(XmlElement element);
        void ReadOverrideSettings(XmlElement element);
        void WriteOverrideSettings(XmlElement element, DeviceSettings defaultSettings);
        EventLogDataItem LogSettings(bool overload);
    }
}
