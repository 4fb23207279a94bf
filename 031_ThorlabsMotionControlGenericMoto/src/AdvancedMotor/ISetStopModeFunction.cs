/*
 * Function parameter holding one stop mode, using the StopModes enum nested in JogParametersBase.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

    public interface ISetStopModeFunction : IFunctionParameters
    {
        JogParametersBase.StopModes StopMode { get; set; }
    }
}
