/*
 * Exposes trigger parameter settings through one read-only TriggerParamsSettings property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IKCubeTriggerParamsSettings
    {
        KCubeTriggerParamsSettings TriggerParamsSettings { get; }
    }
}
