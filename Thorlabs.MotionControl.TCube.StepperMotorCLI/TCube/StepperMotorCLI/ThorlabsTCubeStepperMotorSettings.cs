/*
 * Exposes stepper motor settings with an added potentiometer section, and a factory that hands
 * them out under the base DeviceSettings type. Both factory overloads forward to the static
 * GetSettings pair. One overload asks the shared DeviceSettingsManager by device name, serial
 * number and type id; the other takes the current settings held by a DeviceConfiguration.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.TCube.StepperMotorCLI
{
    /// <summary>
    /// The settings of a T-Cube stepper motor, with its potentiometer.
    /// </summary>
    public class ThorlabsTCubeStepperMotorSettings : StepperMotorSettings, IPotentiometerDeviceSettings
    {
        public ThorlabsTCubeStepperMotorSettings() : base() { }

        public static ThorlabsTCubeStepperMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Looks the settings up in the process-wide DeviceSettingsManager instance, typed as
            // this class.
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsTCubeStepperMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static ThorlabsTCubeStepperMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Takes whatever the given configuration currently holds, typed as this class.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsTCubeStepperMotorSettings>();
        }

        public virtual PotentiometerSettings Potentiometer
        {
            // Casts the inner settings object to the T-Cube collection, which throws
            // InvalidCastException if it holds another type. Each read wraps a new
            // PotentiometerSettings object around the collection's potentiometer data.
            get { return new PotentiometerSettings(((PrivateInternal.Motor.TCubeStepperMotorSettingsCollection)_internal).Potentiometer()); }
        }
    }

    /// <summary>
    /// Returns the settings of a T-Cube stepper motor as their own type.
    /// </summary>
    public class ThorlabsTCubeStepperMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Returns the typed settings under the base DeviceSettings type that the override
            // requires.
            return ThorlabsTCubeStepperMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsTCubeStepperMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
