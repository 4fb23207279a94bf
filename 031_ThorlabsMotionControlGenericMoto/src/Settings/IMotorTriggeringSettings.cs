/*
 * Adds triggering IO configuration to the physical and rotation settings, on base device settings.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using Thorlabs.MotionControl.DeviceManagerCLI;

    public interface IMotorTriggeringSettings : IDeviceSettingsBase
    {
        TriggerIOConfigSettings Triggering { get; }
        PhysicalSettings Physical { get; }
        RotationSettings Rotation { get; }
    }
}
