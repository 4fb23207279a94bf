/*
 * Function parameter holding a single integer integral limit, readable and writable by callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetIntegralLimitFunction : IFunctionParameters
    {
        int IntegralLimit { get; set; }
    }
}
