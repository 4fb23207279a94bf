/*
 * Exposes one BrushlessCurrentLoopSettingsArray through a read-only property; this interface
 * offers no way to replace it.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessCurrentLoopSettingsArray
    {
        BrushlessCurrentLoopSettingsArray BrushlessCurrentLoopArray
        {
            get; 
        }
    }
}
