/*
 * Function parameter holding a single integer proportional term, readable and writable.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetProportionalFunction : IFunctionParameters
    {
        int Proportional { get; set;}
    }
}
