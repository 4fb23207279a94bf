/*
 * Function parameter holding a single integer derivative term, readable and writable.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetDerivativeFunction : IFunctionParameters
    {
        int Derivative { get; set; }
    }
}
