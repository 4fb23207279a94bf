/*
 * Reads a motor's travel, velocity and acceleration limits from a native limits object and
 * converts values between device units and real units. Each limit getter calls a native
 * Amc_AmcLimits_* function on the pointer held in _nativePtr, and each _DeviceUnit variant passes
 * that result through RealToDeviceUnit. Every conversion method first asks the native object for
 * its travel mode: in device-unit mode the value only changes numeric type, and otherwise
 * _unitConverter does the work. The unit strings and step sizes switch on TravelMode in the same
 * way. Dispose releases the converter before the native pointer.
 */
using System;
using System.Runtime.InteropServices;
using std;


namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public partial class AdvancedMotorLimits : IDisposable
    {
        /// <summary>
        /// Holds the native pointer given to the constructor. This class declares no members of its
        /// own, so the Ptr() and Dispose() calls made on _nativePtr are inherited.
        /// </summary>
        protected class SharedPtr : cr
        {
            unsafe public SharedPtr(bf* ptr)
                : base(ptr)
            { }
        }

        /// <summary>
        /// The numbers must match the integer that the native travel-mode call returns, because
        /// TravelMode casts that integer directly and the conversion methods compare it with
        /// (long)DeviceUnits, which is 0.
        /// </summary>
        public enum ControlUnits
        {
            DeviceUnits = 0,
            LinearUnits = 1,
            RotationalUnits = 2
        }

        #region Private Members
        private SharedPtr _nativePtr;
        /// <summary>
        /// These arrays are indexed by ControlUnits, and entry 0 is the text the unit properties
        /// return in device-unit mode.
        /// </summary>
        private static string[] _lengthUnits = { "", "mm", "°" };
        private static string[] _velocityUnits = { "", "mm/s", "°/s" };
        private static string[] _accelerationUnits = { "", "mm/s²", "°/s²" };
        private DeviceUnitConverter _unitConverter;
        #endregion

        #region Finializer / Dispose
        /// <summary>
        /// Releases the converter first and the native pointer second. The null checks let an
        /// object whose fields were never set be disposed without error. A call with false frees
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                // free managed resources
                if (_unitConverter != null)
                {
                    _unitConverter.Dispose();
                }
                // free native resources
                if (_nativePtr != null)
                {
                    _nativePtr.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector that no finalizer needs to run, because Dispose(true)
            // has already done the cleanup.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Properties
        public unsafe bf* NativePtr() { return _nativePtr.Ptr(); }

        public string LengthUnits
        {
            get
            {
                // In real-unit mode the text comes from the converter. For example, if RealUnits
                // is "mm", VelocityUnits gives "mm/s" and AccelerationUnits gives "mm/s²".
                return this.TravelMode == ControlUnits.DeviceUnits ? _lengthUnits[0] : _unitConverter.RealUnits;
            }
        }

        public string VelocityUnits
        {
            get
            {
                return this.TravelMode == ControlUnits.DeviceUnits ? _velocityUnits[0] : _unitConverter.RealUnits + "/s";
            }
        }

        public string AccelerationUnits
        {
            get
            {
                return this.TravelMode == ControlUnits.DeviceUnits ? _accelerationUnits[0] : _unitConverter.RealUnits + "/s²";
            }
        }

        public unsafe ControlUnits TravelMode
        {
            // The mode is read from the native object on every access and is never cached, so a
            // mode change shows up at once in every property that depends on it.
            get { return (ControlUnits)Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()); }
        }

        public int AccelerationMaximum_DeviceUnit
        {
            get
            {
                // The limit is read in real units and then converted with custom set to false. In
                // device-unit mode the conversion only truncates the value to int.
                decimal d = this.AccelerationMaximum;

                return this.RealToDeviceUnit(d, DeviceUnitConverter.UnitType.Acceleration, false);
            }
        }

        public unsafe decimal AccelerationMaximum
        {
            get { return (decimal)Amc_AmcLimits_GetAccelerationMax(_nativePtr.Ptr()); }
        }

        public int VelocityMaximum_DeviceUnit
        {
            get
            {
                decimal d = this.VelocityMaximum;

                return this.RealToDeviceUnit(d, DeviceUnitConverter.UnitType.Velocity, false);
            }
        }

        public int VelocityDriveMaximum_DeviceUnit
        {
            get
            {
                decimal d = this.VelocityDriveMaximum;

                return this.RealToDeviceUnit(d, DeviceUnitConverter.UnitType.Velocity, false);
            }
        }

        public unsafe decimal VelocityMaximum
        {
            get { return (decimal)Amc_AmcLimits_GetVelocityMax(_nativePtr.Ptr()); }
        }

        public unsafe decimal VelocityDriveMaximum
        {
            get { return (decimal)Amc_AmcLimits_GetVelocityDriveMax(_nativePtr.Ptr()); }
        }

        public int LengthMaximum_DeviceUnit
        {
            get
            {
                decimal d = this.LengthMaximum;
                return this.RealToDeviceUnit(d, DeviceUnitConverter.UnitType.Length, false);
            }
        }

        public int LengthMinimum_DeviceUnit
        {
            get
            {
                decimal d = this.LengthMinimum;
                return this.RealToDeviceUnit(d, DeviceUnitConverter.UnitType.Length, false);
            }
        }

        public unsafe decimal LengthMaximum
        {
            get { return (decimal)Amc_AmcLimits_GetTravelMax(_nativePtr.Ptr()); }
        }

        public unsafe decimal LengthMinimum
        {
            get { return (decimal)Amc_AmcLimits_GetTravelMin(_nativePtr.Ptr()); }
        }

        public unsafe int LengthSigFigs
        {
            get { return Amc_AmcLimits_GetLengthSigFigs(_nativePtr.Ptr()); }
        }

        public unsafe int VelocitySigFigs
        {
            get { return Amc_AmcLimits_GetVelocitySigFigs(_nativePtr.Ptr()); }
        }

        public unsafe int AccelerationSigFigs
        {
            get { return Amc_AmcLimits_GetAccelerationSigFigs(_nativePtr.Ptr()); }
        }

        #region Convert between device and real units
        public decimal LengthFromDeviceUnit(int length, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            // The count is widened to decimal before conversion, so DeviceUnitToReal returns it
            // unchanged in device-unit mode.
            decimal d = (decimal)length;
            return this.DeviceUnitToReal(d, DeviceUnitConverter.UnitType.Length, custom);
        }

        public decimal LengthFromDeviceUnit64(long length, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            decimal d = (decimal)length;
            return this.DeviceUnitToReal(d, DeviceUnitConverter.UnitType.Length, custom);
        }

        /// <summary>
        /// Unlike the int-based length and acceleration overloads, the velocity overload takes a
        /// long.
        /// </summary>
        public decimal VelocityFromDeviceUnit(long velocity, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            decimal d = (decimal)velocity;
            return this.DeviceUnitToReal(d, DeviceUnitConverter.UnitType.Velocity, custom);
        }

        public decimal AccelerationFromDeviceUnit(int acceleration, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            decimal d = (decimal)acceleration;
            return this.DeviceUnitToReal(d, DeviceUnitConverter.UnitType.Acceleration, custom);
        }

        public int LengthToDeviceUnit(decimal length, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            return this.RealToDeviceUnit(length, DeviceUnitConverter.UnitType.Length, custom);
        }

        public long LengthToDeviceUnit64(decimal length, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            return this.RealToDeviceUnit64(length, DeviceUnitConverter.UnitType.Length, custom);
        }

        public int VelocityToDeviceUnit(decimal velocity, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            return this.RealToDeviceUnit(velocity, DeviceUnitConverter.UnitType.Velocity, custom);
        }

        public int AccelerationToDeviceUnit(decimal acceleration, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            return this.RealToDeviceUnit(acceleration, DeviceUnitConverter.UnitType.Acceleration, custom);
        }
        #endregion

        #region private convert function
		public unsafe decimal DeviceUnitToReal(decimal value, DeviceUnitConverter.UnitType unitType, [MarshalAs(UnmanagedType.U1)] bool custom)
		{
			// A travel mode of 0 means device units, and the value is returned untouched. Any
			// other mode sends the value to the converter.
			if (Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()) == (long)ControlUnits.DeviceUnits)
				return value;
			return _unitConverter.DeviceUnitToReal(value, unitType, custom);
		}

        public unsafe decimal DeviceUnitToRoundedReal(int value, DeviceUnitConverter.UnitType unitType, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            if (Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()) == (long)ControlUnits.DeviceUnits)
                return (decimal)value;
            return _unitConverter.DeviceUnitToRoundedReal(value, unitType, custom);
        }

        /// <summary>
        /// This method skips the travel-mode check, so it always goes through the converter, even
        /// in device-unit mode.
        /// </summary>
        public decimal DeviceUnitToSmallestNonZeroReal(long value, DeviceUnitConverter.UnitType unitType)
        {
            return _unitConverter.DeviceUnitToSmallestNonZeroReal(value, unitType);
        }

        public unsafe decimal DeviceUnitToRoundedReal64(long value, DeviceUnitConverter.UnitType unitType, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            if (Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()) == (long)ControlUnits.DeviceUnits)
                return (decimal)value;
            return _unitConverter.DeviceUnitToRoundedReal64(value, unitType, custom);
        }

        public unsafe int RealToDeviceUnit(decimal value, DeviceUnitConverter.UnitType unitType, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            // The cast from decimal to int truncates toward zero: 12.7 becomes 12 and -12.7
            // becomes -12. A value outside the int range throws OverflowException.
            if (Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()) == (long)ControlUnits.DeviceUnits)
                return (int)value;
            return _unitConverter.RealToDeviceUnit(value, unitType, custom);
        }

        public unsafe long RealToDeviceUnit64(decimal value, DeviceUnitConverter.UnitType unitType, [MarshalAs(UnmanagedType.U1)] bool custom)
        {
            // Same truncation as RealToDeviceUnit, but to long, which allows positions beyond the
            // int range.
            if (Amc_AmcLimits_GetTravelMode(_nativePtr.Ptr()) == (long)ControlUnits.DeviceUnits)
                return (long)value;
            return _unitConverter.RealToDeviceUnit64(value, unitType, custom);
        }
        #endregion
        /// <summary>
        /// Returns the number of steps for one revolution.
        /// </summary>
        public int Encoder360
        {
            // The value always comes from the converter, whatever the travel mode.
            get { return _unitConverter.Encoder360(); }
        }

        public decimal LengthStep
        {
            // The spin-box increment is 1000 counts in device-unit mode and 0.1 of a real unit
            // otherwise. The velocity and acceleration steps below follow the same pattern.
            get { return this.TravelMode == ControlUnits.DeviceUnits ? new decimal(1000) : new decimal(0.1); }
        }

        public decimal VelocityStep
        {
            get { return this.TravelMode == ControlUnits.DeviceUnits ? new decimal(100000) : new decimal(0.1); }
        }

        public decimal AccelerationStep
        {
            get { return this.TravelMode == ControlUnits.DeviceUnits ? new decimal(10) : new decimal(0.1); }
        }

        public bool MustUseDeviceUnits
        {
            // The bool is marshalled as a single byte.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _unitConverter.MustUseDeviceUnits; }
        }

        #region ThorUnitConverter
        /// <summary>
        /// Callers that use the converter directly bypass the travel-mode check that this class's
        /// own conversion methods make.
        /// </summary>
        public DeviceUnitConverter UnitConverter
        {
            get { return _unitConverter; }
        }
        #endregion
        #endregion
    }
}
