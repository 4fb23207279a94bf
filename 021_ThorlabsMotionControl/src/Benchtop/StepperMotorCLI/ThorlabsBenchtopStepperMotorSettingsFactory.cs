using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;


// Note ALL comments in this namespace are XML comments that can be extracted from the code and
// documented externally in another project.  Make comments meaningful and relevant
namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// A <see cref="ThorlabsBenchtopStepperMotorSettings"/> factory class to enable the return of the correct settings type for the benchtop stepper motor controller
    /// </summary>
    public class ThorlabsBenchtopStepperMotorSettingsFactory : DeviceSettingsFactory 
    {
        #region Public Methods

        /// <summary>
        /// Gets the settings for the given device configuration
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns></returns>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Delegates to the settings class so that the benchtop stepper settings type is the
            // one returned.
            return ThorlabsBenchtopStepperMotorSettings.GetSettings(deviceConfiguration);
        }

        /// <summary>
        /// Gets the named settings for the given device
        /// </summary>
        /// <param name="deviceName">Name of the device</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="deviceTypeID">The device type ID.</param>
        /// <returns></returns>
        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Loads the stored settings named for this device, serial and type id.
            return ThorlabsBenchtopStepperMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }

        #endregion
    }
}
