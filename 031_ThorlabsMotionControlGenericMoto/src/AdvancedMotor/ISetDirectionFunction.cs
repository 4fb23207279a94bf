/*
 * Function parameter holding a single motor direction, expressed as a MotorDirection value.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetDirectionFunction : IFunctionParameters
    {
        MotorDirection Direction { get; set; }
    }
}
