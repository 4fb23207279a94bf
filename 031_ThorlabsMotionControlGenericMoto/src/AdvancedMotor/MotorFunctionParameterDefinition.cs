using System;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// A decimal sequencer parameter held in mm that is shown in the motor's real units.
    /// The mode picks position (0), velocity (1) or acceleration (2) units.
    /// </summary>
    public abstract class MotorFunctionParameterDefinition<U> : FunctionParameterValueDefinition<U>, IScaledActorDefinition where U : IFunctionParameters
    {
        private decimal _factor = 1m;

        public event EventHandler<ActorSettingsChangedEventArgs> ActorSettingsChanged;

        protected MotorFunctionParameterDefinition(string name, string description, int mode)
            : base(name, description, new DeviceUnits(mode), 0m, 0m, 1m)
        {
        }

        /// <summary>
        /// Takes the unit scale and names from the motor's physical settings.
        /// </summary>
        public virtual void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            PhysicalSettings physical = motorSettings.Physical;
            _factor = physical.MMToRealFactor == 0m ? 1m : physical.MMToRealFactor;
            DeviceUnits units = (DeviceUnits)ParameterDeviceUnits;
            units.Units = physical.TravelMode == PhysicalSettings.TravelModes.Rotational ? UnitsX.Units_Angle : UnitsX.Units_Distance;
            units.CustomUnits = physical.RealUnits;
        }

        protected decimal FromMM(decimal value)
        {
            return value * _factor;
        }

        protected decimal ToMM(decimal value)
        {
            return value / _factor;
        }

        protected decimal Factor()
        {
            return _factor;
        }

        protected string Units()
        {
            return ParameterDeviceUnits.DisplayUnits();
        }

        protected void raise_ActorSettingsChanged(object sender, ActorSettingsChangedEventArgs e)
        {
            ActorSettingsChanged?.Invoke(sender, e);
        }
    }
}
