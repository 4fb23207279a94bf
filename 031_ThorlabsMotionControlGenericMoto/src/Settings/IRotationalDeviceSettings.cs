/*
 * Exposes RotationSettings through a Rotation property matching IMotorDeviceSettings' own.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IRotationalDeviceSettings
    {
        RotationSettings Rotation { get; }
    }
}
