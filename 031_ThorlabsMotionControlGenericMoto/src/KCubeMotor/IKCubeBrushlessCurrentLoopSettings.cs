/*
 * Exposes brushless current loop settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IKCubeBrushlessCurrentLoopSettings
    {
        BrushlessCurrentLoopSettings BrushlessCurrentLoop { get; }
    }
}
