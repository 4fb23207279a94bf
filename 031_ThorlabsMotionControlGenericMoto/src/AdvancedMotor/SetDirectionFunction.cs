/*
 * Exposes a parameter's motor direction as a two-choice field and maps each enum value to the
 * label that is shown.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    class SetDirectionFunction : FunctionParameterEnumDefinition<ISetDirectionFunction, MotorDirection>
    {
        public SetDirectionFunction(string shortName, string longName)
            : base(shortName, longName)
        {
            // Backward is shown as "Reverse"; only these two values are offered as choices.
            this.Values.Add(MotorDirection.Backward, "Reverse");
            this.Values.Add(MotorDirection.Forward, "Forward");
        }

        public override MotorDirection GetValue(ISetDirectionFunction functionParameter)
        {
            return functionParameter.Direction;
        }

        public override void SetValue(ISetDirectionFunction functionParameter, MotorDirection value)
        {
            functionParameter.Direction = value;
        }
    }
}
