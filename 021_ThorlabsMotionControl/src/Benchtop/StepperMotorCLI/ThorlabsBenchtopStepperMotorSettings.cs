using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;



using Thorlabs.MotionControl.DeviceManagerCLI;
// Note ALL comments in this namespace are XML comments that can be extracted from the code and
// documented externally in another project.  Make comments meaningful and relevant
namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    // technically this represents the ClientSettings on a per device basis.  For now use this class like a monolithic Settings
    public class ThorlabsBenchtopStepperMotorSettings : StepperMotorSettings, IBStepperMotorDeviceSettings, IJoystickDeviceSettings, IPIDLoopEncoderSettings
    {
        #region Constructors and Destructors

        /// <summary>
        /// Read stored settings
        /// </summary>
        /// <param name="deviceConfiguration"></param>
        /// <returns></returns>
        new public static ThorlabsBenchtopStepperMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            // Returns null when the configuration already names the current settings; stored
            // settings are loaded only for a different name.
            string S = DeviceSettingsManager.Instance.CurrentSettingsName();
            return deviceConfiguration.DeviceSettingsName == S 
                ? null 
                : DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsBenchtopStepperMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Read stored settings
        /// </summary>
        /// <param name="deviceName">Name of the device</param>
        /// <param name="serialNo">A string that should contain a valid serial number.</param>
        /// <param name="deviceTypeID">The device type ID.</param>
        public static ThorlabsBenchtopStepperMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsBenchtopStepperMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Read stored settings given the device configuration
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        public static ThorlabsBenchtopStepperMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Reads the settings the configuration currently holds, not a stored named set.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsBenchtopStepperMotorSettings>();
        }


        #endregion

        #region IBStepperMotorDeviceSettings Members

        #region Public Properties

        /// <summary>
        /// Gets the joystick settings
        /// </summary>
        public virtual JoystickSettings Joystick
        {
            get
            {
                // Each access builds a new wrapper around the internal section, so reading it
                // twice gives two distinct objects over the same data.
                return new JoystickSettings(InternalRef2.Joystick());
            }
        }

        /// <summary>
        /// Gets the hardware trigger settings
        /// </summary>
        public virtual StepperHardwareTriggeringSettings HardwareTrigger
        {
            get
            {
                return new StepperHardwareTriggeringSettings(InternalRef2.HardwareTriggering());
            }
        }

        /// <summary>
        /// Gets the PID loop encoder settings
        /// </summary>
        public virtual PIDLoopEncoderSettings PIDLoopEncoder
        {
            get
            {
                return new PIDLoopEncoderSettings(InternalRef2.PIDLoopEncoder());
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Gets the full list of settings sections
        /// </summary>
        /// <returns></returns>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> propertyList = base.FullPropertyList();

            // The extra sections are added only for valid settings; otherwise just the base list
            // is returned.
            if (IsSettingsValid)
            {
                propertyList.Add(new DeviceSettingsSectionItems("Joystick Settings", Joystick.PropertyList(), Joystick.UseType));
                propertyList.Add(new DeviceSettingsSectionItems("Trigger Settings", HardwareTrigger.PropertyList(), HardwareTrigger.UseType));
                propertyList.Add(new DeviceSettingsSectionItems("PID Loop Encoder Settings", PIDLoopEncoder.PropertyList(), PIDLoopEncoder.UseType));
            }

            return propertyList;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// A <see cref="PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection" /> reference de-referenced from the base settings collection.
        /// </summary>
        private PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection _internal = null;

        /// <summary>
        /// Return an internal reference typed as <see cref="PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection"/>
        /// </summary>
        private PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection InternalRef2
        {
            get
            {
                // Caches the downcast on first use; if the base collection is of another type the
                // cast gives null and is tried again on the next call.
                return this._internal == null ? (this._internal = base._internal as PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection) : this._internal;
            }
        }

        #endregion

        public ThorlabsBenchtopStepperMotorSettings() : base() { }

        #endregion
    }
}
