/*
 * Concrete strain gauge collection for the T-Cube device type. It adds no sections or overrides,
 * so all of its sections and read, write and merge behaviour come from
 * StrainGaugeDeviceSettingsCollection. RegisterDeviceSettingsFactory hands ConstructDeviceSettings
 * to the settings manager for a device type id. Clone builds a copy from this instance under a new
 * settings state.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class TCubeStrainGaugeDeviceSettingsCollection : StrainGaugeDeviceSettingsCollection
    {
        #region Construction

        protected internal TCubeStrainGaugeDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            :base(settingsState) { }

        protected internal TCubeStrainGaugeDeviceSettingsCollection(DeviceSettingsDetails settingsState, TCubeStrainGaugeDeviceSettingsCollection source)
            : base(settingsState, source) { }
        #endregion

        #region registration and clone

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubeStrainGaugeDeviceSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubeStrainGaugeDeviceSettingsCollection(settingsState, this);
        }

        #endregion
    }
}
