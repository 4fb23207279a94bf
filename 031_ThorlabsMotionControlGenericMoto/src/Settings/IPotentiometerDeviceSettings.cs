/*
 * Exposes a device's potentiometer settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IPotentiometerDeviceSettings
    {
        PotentiometerSettings Potentiometer { get; }
    }
}
