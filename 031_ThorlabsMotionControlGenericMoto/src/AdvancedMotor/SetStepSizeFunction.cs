/*
 * Exposes a jog step size as an editable numeric field. Its allowed range depends on the travel
 * mode and rotation mode in the motor settings. UpdateSettings picks the bounds, then derives a
 * step and raises a settings-changed event with the units and factor.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class SetStepSizeFunction : MotorFunctionParameterDefinition<ISetStepSizeFunction>
    {
        /// <summary>
        /// Kept only so that unlimited rotation can reach the device's unit converter.
        /// </summary>
        private IGenericDeviceCLI _device;

        public SetStepSizeFunction(IGenericDeviceCLI device, string shortName, string longName)
            : base(shortName, longName, 0)
        {
            _device = device;
        }

        public override decimal GetValue(ISetStepSizeFunction functionParameter)
        {
            return FromMM(functionParameter.StepSize);
        }

        public override void SetValue(ISetStepSizeFunction functionParameter, decimal value)
        {
            functionParameter.StepSize = ToMM(value);
        }

        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            // The minimum and maximum device values span the full Int32 range, and the cap
            // constant is used as it stands to limit the range mode.
            int minDevice = Int32.MinValue, maxDevice = Int32.MaxValue, apt_motor_mapped_rev_per_step = 360;
            PhysicalSettings physicalSettings;
            RotationSettings.RotationModes rotationMode = RotationSettings.RotationModes.LinearRange;
            decimal factor;

            base.UpdateSettings(motorSettings);

            // Linear stages always take the LinearRange branch, whatever the rotation settings
            // say.
            if (motorSettings.Physical.TravelMode == PhysicalSettings.TravelModes.Rotational)
            {
                rotationMode = motorSettings.Rotation.RotationMode;
            }

            physicalSettings = motorSettings.Physical;

            switch (rotationMode)
            {
                case RotationSettings.RotationModes.LinearRange:
                    MinValue = FromMM(physicalSettings.MinPosUnit);
                    MaxValue = FromMM(physicalSettings.MaxPosUnit);
                    break;

                case RotationSettings.RotationModes.RotationalUnlimited:
                    // If the device is not a GenericAdvancedMotorCLI, MinValue and MaxValue keep
                    // whatever values they already had.
                    GenericAdvancedMotorCLI advMotor = _device as GenericAdvancedMotorCLI;
                    if (advMotor != null)
                    {
                        DeviceUnitConverter converter = advMotor.UnitConverter;
                        MinValue = FromMM(converter.DeviceUnitToReal(minDevice)); // devices work with int
                        MaxValue = FromMM(converter.DeviceUnitToReal(maxDevice));
                    }
                    break;

                case RotationSettings.RotationModes.RotationalRange:
                    MinValue = FromMM(physicalSettings.MinPosUnit);
                    // Example: with MaxPosUnit 720 the maximum is FromMM(360); with MaxPosUnit 180
                    // it stays FromMM(180).
                    MaxValue = FromMM(Math.Min(physicalSettings.MaxPosUnit, apt_motor_mapped_rev_per_step));
                    break;

                default: // continue on calling software's error checking
                    MinValue = FromMM(physicalSettings.MinPosUnit);
                    MaxValue = FromMM(physicalSettings.MaxPosUnit);
                    break;
            }

            // The step is derived from whichever range was just chosen.
            this.Step = Utility.GetBestStep(MinValue, MaxValue);
            factor = this.Factor();
            this.raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs(this.Units(), factor));
        }
    }
}
