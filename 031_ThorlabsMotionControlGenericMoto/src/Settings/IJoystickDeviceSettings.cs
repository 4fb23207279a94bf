/*
 * Exposes a device's joystick settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IJoystickDeviceSettings
    {
        JoystickSettings Joystick { get; }
    }
}
