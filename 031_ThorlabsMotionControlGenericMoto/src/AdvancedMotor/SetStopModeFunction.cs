/*
 * Exposes a jog parameter's stop mode as a two-choice field, labelling Immediate and Profiled for
 * display.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class SetStopModeFunction : FunctionParameterEnumDefinition<ISetStopModeFunction, JogParametersBase.StopModes>
    {
        public SetStopModeFunction(string shortName, string longName)
            : base(shortName, longName)
        {
            // Only these two modes are offered as choices, which matches the stop modes that
            // SetJogParsFunctionParameters.Verify accepts.
            this.Values.Add(JogParametersBase.StopModes.Immediate, "Stop Immediate");
            this.Values.Add(JogParametersBase.StopModes.Profiled, "Stop Profiled");
        }

        public override JogParametersBase.StopModes GetValue(ISetStopModeFunction functionParameter)
        {
            return functionParameter.StopMode;
        }

        public override void SetValue(ISetStopModeFunction functionParameter, JogParametersBase.StopModes value)
        {
            functionParameter.StopMode = value;
        }
    }
}
