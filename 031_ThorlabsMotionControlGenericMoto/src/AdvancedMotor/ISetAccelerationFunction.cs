/*
 * Function parameter holding a single decimal acceleration value, readable and writable by
 * callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetAccelerationFunction : IFunctionParameters
    {
        decimal Acceleration { get; set; }
    }
}
