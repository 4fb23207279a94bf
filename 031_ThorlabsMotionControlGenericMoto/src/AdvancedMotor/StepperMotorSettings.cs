/*
 * Exposes stepper motor settings as typed views over an internal settings collection held by the
 * base class. Each property fetches one group from that collection and wraps it in a new settings
 * object on every read.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Settings for stepper motors; device specific settings derive from it.
    /// </summary>
    public class StepperMotorSettings : MotorDeviceSettings, IRotationalDeviceSettings, IStepperVelocityProfileDeviceSettings, ICalibrationDeviceSettings,
        IPhysicalDeviceSettings, IButtonDeviceSettings
    {
        /// <summary>
        /// Protected, so only derived device-specific settings classes create instances.
        /// </summary>
        protected StepperMotorSettings()
            : base()
        { }

        private PrivateInternal.Motor.StepperMotorSettingsCollection _internal = null;

        private PrivateInternal.Motor.StepperMotorSettingsCollection InternalRef
        {
            get
            {
                if (_internal == null)
                {
                    // The base field is cast with as, so if it holds another collection type the
                    // result is null and the cast is tried again on the next access.
                    _internal = base._internal as PrivateInternal.Motor.StepperMotorSettingsCollection;
                }
                return _internal;
            }
        }

        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            get { return new ThorlabsMotorPhysicalSettings(InternalRef.ThorlabsMotorPhysical()); }
        }

        public virtual StepperVelocityProfileSettings StepperVelocityProfile
        {
            get { return new StepperVelocityProfileSettings(InternalRef.StepperVelocityProfile()); }
        }

        public virtual CalibrationSettings Calibration
        {
            get { return new CalibrationSettings(InternalRef.Calibration()); }
        }

        public virtual ButtonSettings Button
        {
            get { return new ButtonSettings(InternalRef.Button()); }
        }
    }
}
