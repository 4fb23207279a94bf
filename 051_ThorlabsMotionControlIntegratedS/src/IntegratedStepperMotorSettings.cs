/*
 * Holds the settings types and factories for integrated stepper motors. The base settings class
 * can be fetched by name through DeviceSettingsManager or from a configuration, and it exposes the
 * potentiometer section. The cage rotator settings add hardware triggering and hide the static
 * lookups with versions typed for the cage rotator. Each factory forwards both GetSettings
 * overloads to one of these classes: the cage rotator factory to its own type, and the LabJack and
 * long travel stage factories to the common integrated settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsCLI
{
    /// <summary>
    /// The settings of an integrated stepper motor, with its potentiometer.
    /// </summary>
    public class ThorlabsIntegratedStepperMotorSettings : StepperMotorSettings, IPotentiometerDeviceSettings
    {
        /// <summary>
        /// Protected: instances are produced by the settings manager or the configuration, not by
        /// callers.
        /// </summary>
        protected ThorlabsIntegratedStepperMotorSettings() : base() { }

        public static ThorlabsIntegratedStepperMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsIntegratedStepperMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static ThorlabsIntegratedStepperMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsIntegratedStepperMotorSettings>();
        }

        public virtual PotentiometerSettings Potentiometer
        {
            // Each read builds a new wrapper over the collection's potentiometer section. The cast
            // requires _internal to be an IntegratedStepperMotorSettingsCollection, or it throws
            // InvalidCastException.
            get { return new PotentiometerSettings(((PrivateInternal.Motor.IntegratedStepperMotorSettingsCollection)_internal).Potentiometer()); }
        }
    }

    /// <summary>
    /// The settings of a cage rotator.
    /// </summary>
    public class CageRotatorMotorSettings : ThorlabsIntegratedStepperMotorSettings, IHardwareTriggeringSettings
    {
        protected CageRotatorMotorSettings() : base() { }

        public virtual HardwareTriggeringSettings HardwareTriggering
        {
            // Uses the same cast as Potentiometer; each read returns a new
            // HardwareTriggeringSettings wrapper.
            get { return new HardwareTriggeringSettings(((PrivateInternal.Motor.IntegratedStepperMotorSettingsCollection)_internal).HardwareTriggering()); }
        }

        /// <summary>
        /// new hides the base static lookups, so the call returns CageRotatorMotorSettings only
        /// when made through this class name.
        /// </summary>
        public static new CageRotatorMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<CageRotatorMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static new CageRotatorMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<CageRotatorMotorSettings>();
        }
    }

    public class CageRotatorMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return CageRotatorMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return CageRotatorMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class ThorlabsLabJackSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // The LabJack has no settings type of its own and uses the common integrated settings,
            // as does the long travel stage factory below.
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class ThorlabsLongTravelStageSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
