/*
 * Converts between device units and real units through a native Converter reached by a shared_ptr.
 * Public members use UnitType.Length when no unit type is given. Each private static helper
 * unwraps the pointer with Get() and calls ToReal, ToDeviceUnits or Factor on the Converter. The
 * rounding helper ties the number of decimals to the conversion factor.
 */
using System;
using Thorlabs.MotionControl.GenericMotor.std;
using Thorlabs.MotionControl.Tools.DifferentialAdjustment;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public partial class DeviceUnitConverter
    {
        /// <summary>
        /// The real unit name, empty without a converter.
        /// </summary>
        public unsafe string RealUnits
        {
            // A null _nativePtr yields the empty string instead of being dereferenced.
            get { return _nativePtr == null ? "" : (*_nativePtr.Ptr()).Get().RealUnits; }
        }

        public decimal DeviceUnitToReal(decimal value)
        {
            return DeviceUnitToReal(value, UnitType.Length);
        }

        public int RealToDeviceUnit(decimal value)
        {
            return RealToDeviceUnit(value, UnitType.Length);
        }

        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, for infinities and for values beyond
        /// the decimal range.
        /// </summary>
        private static decimal ToDecimal(double value)
        {
            return Convert.ToDecimal(value);
        }

        private static double DeviceUnitConverterToReal(shared_ptr<Converter> ptr, double value, int unitType, bool custom)
        {
            return ptr.Get().ToReal(value, unitType);
        }

        private static double DeviceUnitConverterGetFactor(shared_ptr<Converter> ptr, int unitType)
        {
            return ptr.Get().Factor(unitType);
        }

        private static double DeviceUnitConverterGetFactorDefault(shared_ptr<Converter> ptr)
        {
            return ptr.Get().Factor((int)UnitType.Length);
        }

        /// <summary>
        /// Rounds to the decimal places one device unit resolves.
        /// </summary>
        private static double DeviceUnitConverterToDecimalReal64(shared_ptr<Converter> ptr, long value, int unitType, bool custom)
        {
            Converter converter = ptr.Get();
            // The decimals follow the factor. A factor of 34555 gives log10 of about 4.54, ceiling
            // 5, so five places. A factor below 1 gives a negative log, which is clamped to 0. The
            // cap of 15 is the most Math.Round(double, int) accepts before it throws.
            int places = (int)Math.Min(15.0, Math.Max(0.0, Math.Ceiling(Math.Log10(converter.Factor(unitType)))));
            return Math.Round(converter.ToReal(value, unitType), places);
        }

        private static double DeviceUnitConverterToDecimalReal(shared_ptr<Converter> ptr, int value, int unitType, bool custom)
        {
            // The int value widens to long and takes the same rounding path.
            return DeviceUnitConverterToDecimalReal64(ptr, value, unitType, custom);
        }

        private static int DeviceUnitConverterToDeviceUnit(shared_ptr<Converter> ptr, double value, int unitType, bool custom)
        {
            return (int)ptr.Get().ToDeviceUnits(value, unitType);
        }

        private static long DeviceUnitConverterToDeviceUnit64(shared_ptr<Converter> ptr, double value, int unitType, bool custom)
        {
            return (long)ptr.Get().ToDeviceUnits(value, unitType);
        }

        private static int DeviceUnitConverterEncoder360(shared_ptr<Converter> ptr)
        {
            return (int)ptr.Get().ToDeviceUnits(360.0, (int)UnitType.Length);
        }

        private static bool DeviceUnitConverterUseConfigured(shared_ptr<Converter> ptr)
        {
            return !ptr.Get().Configured;
        }
    }
}
