/*
 * Defines the Position input of a move: it converts the stored Position through FromMM for display
 * and through ToMM when a value is entered. UpdateSettings sets the allowed range from the motor
 * settings. Linear travel and rotational range modes take MinPosUnit and MaxPosUnit, and unlimited
 * rotation spans the whole int device-unit range converted to real length. After the range is set,
 * the step is recomputed and ActorSettingsChanged is raised with the current units and factor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class SetPositionFunction : MotorFunctionParameterDefinition<ISetPositionFunction>
    {
        /// <summary>
        /// The device is only needed to reach the unit converter in unlimited rotation mode.
        /// </summary>
        private IGenericDeviceCLI _device;
        public SetPositionFunction(IGenericDeviceCLI device, string shortName, string longName) : base(shortName, longName, 0)
        {
            this._device = device;
        }

        public override decimal GetValue(ISetPositionFunction functionParameter)
        {
            // The stored Position is converted by FromMM before it is shown, and SetValue applies
            // ToMM when storing, so the two must stay inverse to each other.
            decimal position = functionParameter.Position;
            return base.FromMM(position);
        }

        public override void SetValue(ISetPositionFunction functionParameter, decimal value)
        {
            decimal num = this.ToMM(value);
            functionParameter.Position = num;
        }

        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            // These are the full device-unit range, used as the limits in unlimited rotation.
            int minDeviceUnit = int.MinValue;
            int maxDeviceUnit = int.MaxValue;
            base.UpdateSettings(motorSettings);
            // Rotation.RotationMode is only read when TravelMode is Rotational. A linear stage
            // whose rotation mode says unlimited still uses MinPosUnit and MaxPosUnit.
            RotationSettings.RotationModes rotationMode = Thorlabs.MotionControl.GenericMotorCLI.Settings.RotationSettings.RotationModes.LinearRange;
            if (motorSettings.Physical.TravelMode == Thorlabs.MotionControl.GenericMotorCLI.Settings.PhysicalSettings.TravelModes.Rotational)
            {
                rotationMode = motorSettings.Rotation.RotationMode;
            }
            switch (rotationMode)
            {
                case Thorlabs.MotionControl.GenericMotorCLI.Settings.RotationSettings.RotationModes.LinearRange:
                    {
                        PhysicalSettings physical = motorSettings.Physical;
                        base.MinValue = base.FromMM(physical.MinPosUnit);
                        base.MaxValue = base.FromMM(physical.MaxPosUnit);
                        break;
                    }
                // In unlimited mode the limits span the whole int range of device units; without a
                // GenericAdvancedMotorCLI the previous limits are kept.
                case Thorlabs.MotionControl.GenericMotorCLI.Settings.RotationSettings.RotationModes.RotationalUnlimited:
                    {
                        GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
                        if (genericAdvancedMotorCLI == null)
                        {
                            break;
                        }
                        DeviceUnitConverter unitConverter = genericAdvancedMotorCLI.UnitConverter;
                        base.MinValue = base.FromMM(unitConverter.DeviceUnitToReal(minDeviceUnit, DeviceUnitConverter.UnitType.Length, false));
                        base.MaxValue = base.FromMM(unitConverter.DeviceUnitToReal(maxDeviceUnit, DeviceUnitConverter.UnitType.Length, false));
                        break;
                    }
                // Rotational range uses the same physical limits as linear travel. A mode matching
                // no case leaves MinValue and MaxValue untouched by this switch.
                case Thorlabs.MotionControl.GenericMotorCLI.Settings.RotationSettings.RotationModes.RotationalRange:
                    {
                        PhysicalSettings physicalSettings = motorSettings.Physical;
                        base.MinValue = base.FromMM(physicalSettings.MinPosUnit);
                        base.MaxValue = base.FromMM(physicalSettings.MaxPosUnit);
                        break;
                    }
            }
            decimal maxValue = base.MaxValue;
            // Step is derived from the final MinValue and MaxValue with 100 passed to GetBestStep,
            // so it follows whichever branch set the range.
            decimal bestStep = Utility.GetBestStep(base.MinValue, maxValue, 100, false);
            base.Step = bestStep;
            decimal factor = base.Factor();
            // The event fires last, after the limits and step are all set, so listeners read the
            // final values.
            base.raise_ActorSettingsChanged(this, new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.ActorSettingsChangedEventArgs(base.Units(), factor));
        }
    }
}
