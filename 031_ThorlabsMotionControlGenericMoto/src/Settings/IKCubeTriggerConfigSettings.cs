/*
 * Exposes trigger configuration settings through one read-only TriggerConfigSettings property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IKCubeTriggerConfigSettings
    {
        KCubeTriggerConfigSettings TriggerConfigSettings { get; }
    }
}
