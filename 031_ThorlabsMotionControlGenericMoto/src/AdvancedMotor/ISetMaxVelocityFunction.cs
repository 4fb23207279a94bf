/*
 * Function parameter holding a single decimal maximum velocity, readable and writable by callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetMaxVelocityFunction : IFunctionParameters
    {
        decimal MaxVelocity { get; set; }
    }
}
