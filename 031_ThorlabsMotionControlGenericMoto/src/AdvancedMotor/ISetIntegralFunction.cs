/*
 * Function parameter holding a single integer integral term, readable and writable.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetIntegralFunction : IFunctionParameters
    {
        int Integral { get; set; }
    }
}
