/*
 * Sequencer function argument holding one decimal amplitude, readable and writable.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetAmplitudeArg : IFunctionParameters
    {
        decimal Amplitude { get; set; }
    }
}
