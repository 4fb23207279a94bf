/*
 * Exposes a jog parameter's maximum velocity as an editable numeric field, converting with FromMM
 * when reading and ToMM when writing. Its range comes from the device's physical velocity limit.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    class SetMaxVelocityFunction : MotorFunctionParameterDefinition<ISetMaxVelocityFunction>
    {
        public SetMaxVelocityFunction(string shortName, string longName)
            : base(shortName, longName, 1)
        {
        }

        public override decimal GetValue(ISetMaxVelocityFunction functionParameter)
        {
            return FromMM(functionParameter.MaxVelocity);
        }

        public override void SetValue(ISetMaxVelocityFunction functionParameter, decimal value)
        {
            functionParameter.MaxVelocity = ToMM(value);
        }

        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            decimal factor;
            double minVel = 0;

            base.UpdateSettings(motorSettings);
            MinValue = FromMM((decimal)minVel);
            MaxValue = FromMM(motorSettings.Physical.MaxVelUnit);
            this.Step = Utility.GetBestStep(MinValue, MaxValue);
            factor = this.Factor();
            this.raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs(this.Units(), factor));
        }
    }
}
