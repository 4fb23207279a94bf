/*
 * Exposes a device's hardware triggering settings through one read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IHardwareTriggeringSettings
    {
        HardwareTriggeringSettings HardwareTriggering { get; }
    }
}
