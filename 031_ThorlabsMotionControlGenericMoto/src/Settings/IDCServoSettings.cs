/*
 * Exposes a device's DC servo settings through one read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IDCServoSettings
    {
        DCServoSettings DCServo { get; }
    }
}
