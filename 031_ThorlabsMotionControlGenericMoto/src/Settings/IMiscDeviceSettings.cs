/*
 * Exposes a device's miscellaneous settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IMiscDeviceSettings
    {
        MiscSettings Misc { get; }
    }
}
