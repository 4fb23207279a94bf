/*
 * Declares one getter that returns BrushlessTrackSettleSettings; there is no setter, so callers
 * cannot assign it here.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessTrackSettleSettings
    {
        BrushlessTrackSettleSettings BrushlessTrackSettle
        {
            get;
        }
    }
}
