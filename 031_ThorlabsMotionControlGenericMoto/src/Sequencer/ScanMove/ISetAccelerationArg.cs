/*
 * Sequencer function argument holding one decimal angular acceleration value, readable and
 * writable by callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    #region Function argument definitions
    public interface ISetAccelerationArg : IFunctionParameters
    {
        decimal AngularAcceleration { get; set; }
    }
    #endregion
}
