/*
 * Exposes a jog parameter's acceleration as an editable numeric field, converting with FromMM when
 * reading and ToMM when writing. UpdateSettings resets its range from the device's physical
 * acceleration limit and announces the change.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    class SetAccelerationFunction : MotorFunctionParameterDefinition<ISetAccelerationFunction>
    {
        public SetAccelerationFunction(string shortName, string longName)
            : base(shortName, longName, 2)
        {
        }

        /// <summary>
        /// Example: a stored Acceleration is passed through FromMM before display, and SetValue
        /// applies ToMM to undo it.
        /// </summary>
        public override decimal GetValue(ISetAccelerationFunction functionParameter)
        {
            return FromMM(functionParameter.Acceleration);
        }

        public override void SetValue(ISetAccelerationFunction functionParameter, decimal value)
        {
            functionParameter.Acceleration = ToMM(value);
        }

        /// <summary>
        /// As with velocity, the upper limit here is taken with FromMM conversion.
        /// </summary>
        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            decimal factor;
            double mimRate = 0, maxMultiplier = 1.0;

            base.UpdateSettings(motorSettings);
            // The lower bound is zero and is not converted; the upper bound is converted. The
            // event carries an empty unit string and a factor of 1, unlike the velocity and step
            // size fields, which send Units() and Factor().
            MinValue = (decimal)mimRate;
            MaxValue = FromMM(motorSettings.Physical.MaxAccnUnit);
            this.Step = Utility.GetBestStep(MinValue, MaxValue);
            factor = (decimal)maxMultiplier;
            this.raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs("", factor));
        }
    }
}
