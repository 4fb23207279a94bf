using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Control Settings.  Set defaults for Velocity for this motor.
    /// </summary>
    public class ControlSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Every property of this class reads and writes straight through to this wrapped object,
        /// so changes are seen by its holder at once.
        /// </summary>
        private PrivateInternal.Motor.ControlSettings _internal;

        internal ControlSettings(PrivateInternal.Motor.ControlSettings settings)
            : base(settings.UseType)
        {
            // A null argument throws earlier, in the base call on settings.UseType.
            _internal = settings;
        }
        
        /// <summary>
        /// Converts the real-world defaults into device-unit integers. customUnits is marshalled as
        /// a one-byte bool for the native side.
        /// </summary>
        public UnitControlSettings ToUnit(DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            UnitControlSettings u = new UnitControlSettings();
            u.DefAccn = converter.RealToDeviceUnit(DefAccn, DeviceUnitConverter.UnitType.Acceleration, customUnits);
            u.DefMaxVel = converter.RealToDeviceUnit(DefMaxVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
            u.DefMinVel = converter.RealToDeviceUnit(DefMinVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
         
            return u;
        }

        /// <summary>
        /// Reverse of ToUnit. Values come back rounded, so a ToUnit then FromUnit round trip need
        /// not return the exact decimals first set.
        /// </summary>
        public void FromUnit(UnitControlSettings unit, DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            DefAccn = converter.DeviceUnitToRoundedReal(unit.DefAccn, DeviceUnitConverter.UnitType.Acceleration, customUnits);
            DefMaxVel = converter.DeviceUnitToRoundedReal(unit.DefMaxVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
            DefMinVel = converter.DeviceUnitToRoundedReal(unit.DefMinVel, DeviceUnitConverter.UnitType.Velocity, customUnits);
        }

        /// <summary>
        /// Plain device-unit holder with the same three fields as the decimal properties, used only
        /// by ToUnit and FromUnit.
        /// </summary>
        public class UnitControlSettings
        {
            public int  DefMinVel;
            public int  DefMaxVel;
            public int  DefAccn;
        }

        /// <summary>
        /// Gets and sets the default velocity parameters for the device when enabled.
        /// </summary>	
        public decimal DefMinVel
        {
            get
            {
                return _internal.DefMinVel;
            }
            set
            {
                _internal.DefMinVel = value;
            }
        }

        /// <summary>
        /// Gets and sets the default velocity parameters for the device when enabled.
        /// </summary>	
        public decimal DefAccn
        {
            get
            {
                return _internal.DefAccn;
            }
            set
            {
                _internal.DefAccn = value;
            }
        }

        /// <summary>
        /// Gets and sets the default velocity parameters for the device when enabled.
        /// </summary>	
        public decimal DefMaxVel
        {
            get
            {
                return _internal.DefMaxVel;
            }
            set
            {
                _internal.DefMaxVel = value;
            }
        }

        /// <summary>
        /// Returns the property map of the wrapped settings, not one built from this wrapper.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
