/*
 * Exposes a parameter's reset flag as a boolean field by reading and writing its Reset property.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    class SetResetFunction : FunctionParameterBoolDefinition<IResetParamsFunction>
    {
        public SetResetFunction(string shortName, string longName)
            : base(shortName, longName)
        { }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetValue(IResetParamsFunction functionParameter)
        {
            return functionParameter.Reset;
        }

        public override void SetValue(IResetParamsFunction functionParameter, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            functionParameter.Reset = value;
        }
    }
}
