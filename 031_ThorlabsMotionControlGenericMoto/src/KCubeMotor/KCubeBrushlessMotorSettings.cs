/*
 * Settings type for a KCube brushless motor, obtained either from the shared DeviceSettingsManager
 * by device name, serial number and type id, or as the current settings of a DeviceConfiguration.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    /// <summary>
    /// The settings of a K-Cube brushless motor.
    /// </summary>
    public class KCubeBrushlessMotorSettings : KCubeBrushlessBaseSettings
    {
        /// <summary>
        /// The constructor is protected, so instances come from the lookups or from subclasses.
        /// </summary>
        protected KCubeBrushlessMotorSettings()
        {
        }

        public static KCubeBrushlessMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<KCubeBrushlessMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static KCubeBrushlessMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<KCubeBrushlessMotorSettings>();
        }
    }
}
