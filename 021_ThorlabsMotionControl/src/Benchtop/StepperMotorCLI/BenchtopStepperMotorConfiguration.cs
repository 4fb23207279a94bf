using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// The configuration of a benchtop stepper motor. We create one and register settings
    /// </summary>
    public class BenchtopStepperMotorConfiguration : MotorConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopStepperMotorConfiguration"/> class.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="deviceTypeID">The device type ID.</param>
        public BenchtopStepperMotorConfiguration(string serialNo, uint deviceTypeID) : base(serialNo)
        {
            // Registers the settings factory for this device type id each time a configuration is
            // built.
            Thorlabs.MotionControl.PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // A channel's configuration (named serial-channel) is made when there is none yet.
            if (Internal == null)
            {
                var manager = Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager.Instance;
                manager.CreateDeviceConfiguration(deviceTypeID, serialNo, true);
                Internal = manager.GetDeviceConfiguration(serialNo);
            }
        }
    }
}
