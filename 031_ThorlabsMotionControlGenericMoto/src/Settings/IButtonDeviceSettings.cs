/*
 * Exposes a device's button settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IButtonDeviceSettings
    {
        ButtonSettings Button { get; }
    }
}
