using System;
using Thorlabs.MotionControl.GenericMotorCLI.Internal;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Class contains the data required to perform device unit (DU) conversions
    /// </summary>
    public partial class DeviceUnitConverter : IDisposable
    {
        /******************/
        // Public Functions
        /******************/
        
        #region Public Methods

        /// <summary> The unit type.</summary>
        public enum UnitType : int
        {
            /// <summary> Length</summary>
            Length = 0,

            /// <summary> Velocity</summary>
            Velocity = 1,

            /// <summary> Acceleration</summary>
            Acceleration = 2,

            /// <summary> Frequency</summary>
            Frequency = 3,

            /// <summary> Angular Acceleration</summary>
            AngularAcceleration = 4
        }

        /// <summary> Initializes a new instance of the <see cref="DeviceUnitConverter"/> class.</summary>
        /// <param name="pConverter">The converter.</param>
        public unsafe DeviceUnitConverter(Thorlabs.MotionControl.GenericMotor.std.shared_ptr<Thorlabs.MotionControl.Tools.DifferentialAdjustment.Converter>* pConverter)
        {
            // Takes over the native shared pointer through the wrapper, and Dispose releases it.
            _nativePtr = new SharedPtr(pConverter);
        }

        /// <summary> Dispose.</summary>
         public void Dispose()
         {
            Dispose(true);
            GC.SuppressFinalize(this);
         }
              
        /// <summary> Dispose.</summary>
        /// <param name="disposing">Whether this object need to be disposed or not</param>
        protected virtual void Dispose(bool disposing)
        {
          if (disposing)
          {
            // Native resources are released only when disposing is true; there is no finalizer
            // path that frees them.
            ResetNative();
          }
        }

        /// <summary> Release the native pointer.</summary>
        private void ResetNative()
        {
          // Local copy so the null check and the Dispose call act on the same reference; the field
          // itself is not cleared.
          IDisposable nativePtr = _nativePtr;
          if (nativePtr != null)
          {
            nativePtr.Dispose();
          }
        }
      
        /// <summary> Get the native pointer.</summary>
        /// <returns> Native pointer.</returns>
        public unsafe Thorlabs.MotionControl.GenericMotor.std.shared_ptr<Thorlabs.MotionControl.Tools.DifferentialAdjustment.Converter>* NativePtr()
        {
            // Throws if no native pointer was given.
            return _nativePtr.Ptr();
        }

        /// <summary> Convert the device units into real units.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="custom">True if it should account for any custom settings.</param>
        /// <returns> Real units.</returns>
         public unsafe decimal DeviceUnitToReal(decimal value, UnitType unitType, bool custom)
        {
          // Without a converter, values pass through unchanged, which is a factor of one.
          if (_nativePtr == null)
          {
            return value;
          }

          var ptr = *_nativePtr.Ptr();

          // The value goes through double on the native side, so decimal precision beyond double
          // is lost.
          return ToDecimal(DeviceUnitConverterToReal(ptr, Convert.ToDouble(value), ((int) unitType), custom));
        }

        /// <summary> Convert the device units into real units.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> Real units.</returns>
        public decimal DeviceUnitToReal(decimal value, UnitType unitType)
        {
          return DeviceUnitToReal(value, unitType, true);
        }

        // returns value needed to make the scale factor easy for human reading.
        // ie 131072 ticks per mm, 1000 is used to yield a scale factor of 131.072
        // so 1000 is returned, 131072000 ticks per mm, 1000000 is used to yield a scale factor of 131.07/

        /// <summary> Gets the factor to make the required unit type a known value.</summary>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> Factor.</returns>
        public unsafe decimal GetFactor(int unitType)
        {
          // With no converter the factor is 1, unlike the Factor property, which returns 0.
          decimal ret = 1.0m;

          if (_nativePtr == null)
          {
            return ret;
          }

          var ptr = *_nativePtr.Ptr();

          return ToDecimal(DeviceUnitConverterGetFactor(ptr, unitType));
        }

        /// <summary> Convert device units to real units and round to the required number of decimal places.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="custom">True to be conscious of custom settings.</param>
        /// <returns> Real unit value rounded to the correct dp.</returns>
        public unsafe decimal DeviceUnitToRoundedReal(int value, UnitType unitType, bool custom)
        {
          if (_nativePtr == null)
          {
            // No converter means the device-unit value is returned as the real value, with no
            // rounding.
            return value;
          }

          var ptr = *_nativePtr.Ptr();

          return ToDecimal(DeviceUnitConverterToDecimalReal(ptr, value, ((int) unitType), custom));
        }

        /// <summary> Convert device units to real units and round to the required number of decimal places.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> Real unit value rounded to the correct dp.</returns>
        public decimal DeviceUnitToRoundedReal(int value, UnitType unitType)
        {
          return DeviceUnitToRoundedReal(value, unitType, true);
        }

        /// <summary> Convert device units to real units to 64 bit along and round the number to the correct dp.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="custom">True to be conscious of custom settings.</param>
        /// <returns> The rounded real unit value.</returns>
        public unsafe decimal DeviceUnitToRoundedReal64(long value, UnitType unitType, bool custom)
        {
          if (_nativePtr == null)
          {
            return value;
          }

          var ptr = *_nativePtr.Ptr();

          return ToDecimal(DeviceUnitConverterToDecimalReal64(ptr, value, ((int) unitType), custom));
        }

        /// <summary> Convert device units to real units to 64 bit along and round the number to the correct dp.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> The rounded real unit value.</returns>
        public decimal DeviceUnitToRoundedReal64(long value, UnitType unitType)
        {
          return DeviceUnitToRoundedReal64(value, unitType, true);
        }

        // in: device unit
		// returns: value in real units to the right level of precision not converted in to zero.
		public decimal DeviceUnitToSmallestNonZeroReal(long deviceUnit, UnitType unitType)
		{
			// The value is scaled up by powers of ten until the rounded real result is no longer
			// zero. For example, if 1 device unit rounds to 0, then 10, 100 and so on are tried.
			decimal ret;
			int dp = 0;

			long scale = 1;

			// The loop stops after the call made with a scale of 1,000,000, or as soon as the
			// result is non-zero. The result is the scaled value, not the real value of a single
			// device unit.
			do
			{
				ret = DeviceUnitToRoundedReal64(scale * deviceUnit, unitType);
				scale *= 10;
			}
			while (ret == (decimal)dp && scale < 10000000);

			return ret;
		}

        /// <summary> Convert from real units to DU.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="custom">True if the real to DU should take into account any custom settings.</param>
        /// <returns> DU.</returns>
         public unsafe int RealToDeviceUnit(decimal value, UnitType unitType, bool custom)
        {
          if (_nativePtr == null)
          {
            // The fallback casts to int, which truncates toward zero, for example -2.9 becomes -2.
            return (int)value;
          }

          var ptr = *_nativePtr.Ptr();

          return DeviceUnitConverterToDeviceUnit(ptr, Convert.ToDouble(value), ((int) unitType), custom);
        }

        /// <summary> Convert from real units to DU.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> DU.</returns>
        public int RealToDeviceUnit(decimal value, UnitType unitType)
        {
          return RealToDeviceUnit(value, unitType, true);
        }

        /// <summary> Convert from real units to 64 bit DU values.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="custom">True if should take into account custom attributes.</param>
        /// <returns> DU.</returns>
        public unsafe long RealToDeviceUnit64(decimal value, UnitType unitType, bool custom)
        {
          if (_nativePtr == null)
          {
            // The 64-bit fallback also goes through int, so a value beyond Int32 range throws an
            // OverflowException from the decimal conversion.
            return (int)value;
          }

          var ptr = *_nativePtr.Ptr();

          return DeviceUnitConverterToDeviceUnit64(ptr, Convert.ToDouble(value), ((int) unitType), custom);
        }

        /// <summary> Convert from real units to 64 bit DU values.</summary>
        /// <param name="value"> The value.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns> DU.</returns>
        public long RealToDeviceUnit64(decimal value, UnitType unitType)
        {
          return RealToDeviceUnit64(value, unitType, true);
        }

        /// <summary> Returns the number of ticks that a rotational move of 360 degrees would be.</summary>
        /// <returns> DU.</returns>
        public unsafe int Encoder360()
        {
          if (_nativePtr == null)
          {
            // Without a converter, 10 ticks stand for one full turn.
            return 10;
          }

          var ptr = *_nativePtr.Ptr();

          return DeviceUnitConverterEncoder360(ptr);
        }

        /// <summary> Gets a value indicating whether the must use device unit.</summary>
        /// <value> True if must use device unit, false if not.</value>
        public unsafe bool MustUseDeviceUnits
        {
          get
          {
            if (_nativePtr == null)
            {
              // With no converter, device units must be used, since no real-unit scaling exists.
              return true;
            }

            var ptr = *_nativePtr.Ptr();

            return DeviceUnitConverterUseConfigured(ptr);
          }
        }

        /// <summary> Gets the factor.</summary>
        /// <value> The factor.</value>
        public unsafe decimal Factor
        {
          get
          {
            if (_nativePtr == null)
            {
              // Returns 0 here, whereas GetFactor returns 1 in the same case, so callers should
              // not divide by this without a check.
              return 0.0m;
            }

            var ptr = *_nativePtr.Ptr();

            return ToDecimal(DeviceUnitConverterGetFactorDefault(ptr));
          }
        }
        #endregion // Public Methods

        /*******************/
        // Protected Classes
        /*******************/

        #region Protected Classes

        /// <summary> Managed wrapper around the native shared pointer to the converter.</summary>
        protected class SharedPtr : Thorlabs.MotionControl.GenericMotor.std.shared_ptr<Thorlabs.MotionControl.Tools.DifferentialAdjustment.Converter>
        {
            /// <summary> Initializes a new instance of the <see cref="SharedPtr"/> class.</summary>
            /// <param name="ptr">The pointer.</param>
            public unsafe SharedPtr(Thorlabs.MotionControl.GenericMotor.std.shared_ptr<Thorlabs.MotionControl.Tools.DifferentialAdjustment.Converter>* ptr) : base(ptr)
            {
            }
        }
        #endregion // Protected Classes

        /*************/
        // Attributes
        /*************/

        #region Attributes
        /// <summary> The Native Device Unit</summary>
        protected SharedPtr _nativePtr;
        #endregion // Attributes
    }
}
