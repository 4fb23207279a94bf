/*
 * Sequencer function argument holding the number of cycles as a signed int.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetNumberOfCyclesArg : IFunctionParameters
    {
        int NumberOfCycles { get; set; }
    }
}
