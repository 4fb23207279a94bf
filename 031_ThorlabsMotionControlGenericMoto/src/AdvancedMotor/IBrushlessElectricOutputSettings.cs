/*
 * Declares one getter that returns BrushlessElectricOutputSettings; there is no setter, so callers
 * cannot assign it here.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessElectricOutputSettings
    {
        BrushlessElectricOutputSettings BrushlessElectricOutput
        {
            get;
        }
    }
}
