/*
 * Exposes the MMI settings through a single read-only MMISettings property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IKCubeMMISettings
    {
        KCubeMMISettings MMISettings { get; }
    }
}
