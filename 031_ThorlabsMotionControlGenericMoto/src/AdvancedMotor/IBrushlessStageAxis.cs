/*
 * Read-only StageAxis property that returns StageAxisSettings; no setter is declared.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessStageAxis
    {
        StageAxisSettings StageAxis
        {
            get;
        }
    }
}
