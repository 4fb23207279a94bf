/*
 * Supplies the stage's axis description: a StageAxisDefinition plus the axis parameters expressed
 * in device units.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

    public interface IStageInfo
    {
        #region Stage Info

        StageAxisDefinition GetStageDefinition();
        StageAxisParameters_DeviceUnit GetStageAxisParams_DeviceUnit();

        #endregion
    }
}
