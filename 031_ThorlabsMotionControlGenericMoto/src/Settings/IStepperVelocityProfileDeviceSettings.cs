/*
 * Exposes stepper velocity profile settings through one read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IStepperVelocityProfileDeviceSettings
    {
        StepperVelocityProfileSettings StepperVelocityProfile { get; }
    }
}
