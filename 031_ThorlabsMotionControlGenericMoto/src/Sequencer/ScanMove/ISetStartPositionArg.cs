/*
 * Sequencer function argument holding one decimal start position, readable and writable by
 * callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetStartPositionArg : IFunctionParameters
    {
        decimal StartPosition { get; set; }
    }
}
