/*
 * Sequencer function argument selecting the scan pattern from ScanMovePattern, whose zero value is
 * NotSpecified.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

    public interface ISetPatternArg : IFunctionParameters
    {
        ScanMovePattern ScanPattern { get; set; }
    }
}
