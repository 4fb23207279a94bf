/*
 * Function parameter holding a single decimal step size, readable and writable by callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetStepSizeFunction : IFunctionParameters
    {
        decimal StepSize { get; set; }
    }
}
