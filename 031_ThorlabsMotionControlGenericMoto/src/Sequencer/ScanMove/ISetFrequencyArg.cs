/*
 * Sequencer function argument holding one decimal frequency, readable and writable.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetFrequencyArg : IFunctionParameters
    {
        decimal Frequency { get; set; }
    }
}
