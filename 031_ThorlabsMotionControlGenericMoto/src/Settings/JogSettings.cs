using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Jog settings.
    /// </summary>
    public class JogSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Jog settings held in real units; ToUnit and FromUnit map them to UnitJogSettings.
        /// </summary>
        private PrivateInternal.Motor.JogSettings _internal;
     
        internal JogSettings(PrivateInternal.Motor.JogSettings settings )
            : base(settings.UseType)
        {
            _internal = settings;
        }

         /// <summary>
         /// Device-unit form of the jog settings. The modes carry over unchanged, while the four
         /// numbers are converted.
         /// </summary>
         public class UnitJogSettings
        {
            public JogParametersBase.JogModes JogMode;
            public JogParametersBase.StopModes StopMode;
            public int JogStepSize;
            public int MaxVelocity;
            public int MinVelocity;
            public int Acceleration;   
        }
        
        /// <summary>
        /// Converts step size as Length, acceleration as Acceleration and both velocities as
        /// Velocity. Each uses the unit type that matches its quantity.
        /// </summary>
        public UnitJogSettings ToUnit(DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            UnitJogSettings u       = new UnitJogSettings();
            // The modes are enums with no units, so they are copied directly.
            u.JogMode               = JogMode;
            u.StopMode              = JogStopMode;
            u.JogStepSize           = converter.RealToDeviceUnit(JogStepSize, DeviceUnitConverter.UnitType.Length, customUnits);
            u.Acceleration          = converter.RealToDeviceUnit(JogAccn, DeviceUnitConverter.UnitType.Acceleration, customUnits);
            u.MaxVelocity           = converter.RealToDeviceUnit(JogMaxVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
            u.MinVelocity           = converter.RealToDeviceUnit(JogMinVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
            
            return u;
        }

        /// <summary>
        /// Numbers come back through the rounded conversion, so a round trip may not be exact.
        /// Nothing here checks that the minimum is not above the maximum.
        /// </summary>
        public void FromUnit(UnitJogSettings unit, DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            JogMode        = unit.JogMode;
            JogStopMode    = unit.StopMode;
            JogStepSize    = converter.DeviceUnitToRoundedReal(unit.JogStepSize, DeviceUnitConverter.UnitType.Length, customUnits);
            JogAccn        = converter.DeviceUnitToRoundedReal(unit.Acceleration, DeviceUnitConverter.UnitType.Acceleration, customUnits);
            JogMaxVel      = converter.DeviceUnitToRoundedReal(unit.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, customUnits);
            JogMinVel      = converter.DeviceUnitToRoundedReal(unit.MinVelocity, DeviceUnitConverter.UnitType.Velocity, customUnits);
        }

        /// <summary>
        /// Gets or sets the jog mode.
        /// </summary>
        public JogParametersBase.JogModes JogMode
        {
            get
            {
                return (JogParametersBase.JogModes)_internal.JogMode;
            }
            set
            {
                _internal.JogMode = (PrivateInternal.Motor.JogSettings.MOT_ExtJogModes)value;
            }
        }

        /// <summary>
        /// Gets JogMode as the string equivalent, e.g. Continuous (Held), Single step.
        /// </summary>
        public string JogModeStr { get { return ((Enum)JogMode).GetStringValue(); } }

        /// <summary>
        /// Gets or sets the step size for when jogging.
        /// </summary>
        public decimal JogStepSize
        {
            get
            {
                return _internal.JogStepSize;
            }
            set
            {
                _internal.JogStepSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum jog velocity.
        /// </summary>	
        public decimal JogMinVel
        {
            get
            {
                return _internal.JogMinVel;
            }
            set
            {
                _internal.JogMinVel = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the jog acceleration.
        /// </summary>	
        public decimal JogAccn
        {
            get
            {
                return _internal.JogAccn;
            }
            set
            {
                _internal.JogAccn = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the maximum jog velocity.
        /// </summary>	
        public decimal JogMaxVel
        {
            get
            {
                return _internal.JogMaxVel;
            }
            set
            {
                _internal.JogMaxVel = value;
            }
        }
		
		/// <summary>
        /// Gets or sets the stop mode for the jog. When use profiled stopping then the stage will decelerate to its next setpoint and stop.  When using immediate stop, the stage will stop as soon as possible, without raising an error.
		/// </summary>	
		public JogParametersBase.StopModes JogStopMode
		{
            get
            {
                return (JogParametersBase.StopModes)_internal.JogStopMode;
            }
			set
			{
				_internal.JogStopMode = (PrivateInternal.Motor.JogSettings.MOT_StopModes)value;
			}
		}
		
		/// <summary>
        /// Gets the jog stop mode as the string equivalent.
		/// </summary>
        public string JogStopModeStr { get { return ((Enum)JogStopMode).GetStringValue(); } }

        /// <summary>
        /// Returns the property map of the wrapped settings unchanged.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
