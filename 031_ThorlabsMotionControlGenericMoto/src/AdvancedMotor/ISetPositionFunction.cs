/*
 * Function parameter holding a single decimal position, readable and writable by callers.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetPositionFunction : IFunctionParameters
    {
        decimal Position { get; set; }
    }
}
