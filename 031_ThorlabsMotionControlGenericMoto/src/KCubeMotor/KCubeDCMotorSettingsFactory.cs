/*
 * Factory that routes both settings lookups to the matching static
 * KCubeDCMotorSettings.GetSettings overloads.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    public class KCubeDCMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Returns the configuration's current settings rather than a named set.
            return KCubeDCMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return KCubeDCMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
