using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Settings for stepper motors; device specific settings derive from it.
    /// </summary>
    public class StepperMotorSettings : MotorDeviceSettings, IRotationalDeviceSettings
    {
        protected StepperMotorSettings()
            : base()
        { }
    }
}
