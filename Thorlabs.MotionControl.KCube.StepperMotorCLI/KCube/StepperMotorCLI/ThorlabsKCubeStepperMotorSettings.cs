/*
 * Gives the K-Cube stepper settings their own type and lets the settings system produce it.
 * GetSettings finds the settings in one of two ways: by name, serial number and type ID through
 * the DeviceSettingsManager singleton, or as the current settings of a configuration. The factory
 * forwards its two overrides to those lookups, so both paths yield
 * ThorlabsKCubeStepperMotorSettings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;

namespace Thorlabs.MotionControl.KCube.StepperMotorCLI
{
    /// <summary>
    /// The settings of a K-Cube stepper motor.
    /// </summary>
    public class ThorlabsKCubeStepperMotorSettings : KCubeStepperMotorSettings
    {
        public ThorlabsKCubeStepperMotorSettings() : base() { }

        public static ThorlabsKCubeStepperMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsKCubeStepperMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static ThorlabsKCubeStepperMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsKCubeStepperMotorSettings>();
        }
    }

    /// <summary>
    /// Returns the settings of a K-Cube stepper motor as their own type.
    /// </summary>
    public class ThorlabsKCubeStepperMotorSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Returned as the base DeviceSettings type, though the object is of the stepper settings
        /// type.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsKCubeStepperMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsKCubeStepperMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
