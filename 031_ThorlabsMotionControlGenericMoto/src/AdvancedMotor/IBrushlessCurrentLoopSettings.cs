/*
 * Read-only access to two settings objects of one type, BrushlessCurrentLoop and
 * BrushlessSettledLoop; this interface assigns neither.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessCurrentLoopSettings
    {
        BrushlessCurrentLoopSettings BrushlessCurrentLoop
        {
            get;
        }

        BrushlessCurrentLoopSettings BrushlessSettledLoop
        {
            get;
        }
    }
}
