/*
 * Settings collection for the T-Cube piezo device type. It only configures the piezo base, passing
 * 75 and adding a hub input mode section, and inherits all reading, writing and merging unchanged.
 * RegisterDeviceSettingsFactory hands ConstructDeviceSettings to the settings manager for a device
 * type id. Clone builds a new instance from this one under a new settings state.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class TCubePiezoDeviceSettingsCollection : PiezoDeviceSettingsCollection
    {
        #region Construction

        protected internal TCubePiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            :base(settingsState, 75m) 
        {
            CreateHubInputMode();
        }

        protected internal TCubePiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState, TCubePiezoDeviceSettingsCollection source)
            : base(settingsState, source) { }
        #endregion

        #region registration and clone

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubePiezoDeviceSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubePiezoDeviceSettingsCollection(settingsState, this);
        }

        #endregion
    }
}
