/*
 * Exposes a device's analog IO configuration settings through one read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IAnalogIOConfigSettings
    {
        AnalogIOConfigSettings AnalogIOConfig { get; }
    }
}
