/*
 * Declares one getter that returns BrushlessPositionLoopSettings; there is no setter, so callers
 * cannot assign it here.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessPositionLoopSettings
    {
        BrushlessPositionLoopSettings BrushlessPositionLoop
        {
            get;
        }
    }
}
