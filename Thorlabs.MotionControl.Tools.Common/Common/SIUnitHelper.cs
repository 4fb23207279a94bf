/*
 * Builds unit symbol strings from a prefix and a quantity by indexing fixed symbol arrays with the
 * enum values.
 */
namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// The symbols of SI prefixes and units.
    /// </summary>
    public static class SIUnitHelper
    {
        /// <summary>
        /// Aliases share their member's value, so Milli and PrefixMilli give the same symbol; the
        /// distinct values run 0, 1, 2 in order.
        /// </summary>
        public enum SIUnitPrefix
        {
            Unit,
            Milli,
            PrefixMilli = Milli,
            Micro,
            micro = Micro,
        }

        public enum SIUnitQuantity
        {
            SI_Length,
            Meter = SI_Length,
            meter = SI_Length,
            SI_ElectricPotential,
            Volt = SI_ElectricPotential,
            QuantityAmpereCurrent,
            Amp = QuantityAmpereCurrent,
            Amperes = QuantityAmpereCurrent,
            Curent = QuantityAmpereCurrent,
            Power,
            Watt = Power,
            Watts = Power,
            Newton,
        }

        /// <summary>
        /// Indexed by enum value, so their order must follow the enum declarations; a value past
        /// the end, such as a cast integer, throws IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] PrefixSymbols = { "", "m", "\u00B5" };
        private static readonly string[] UnitSymbols = { "m", "V", "A", "W", "N" };

        public static string GetSIPrefixSymbol(SIUnitPrefix prefix)
        {
            return PrefixSymbols[(int)prefix];
        }

        public static string GetSIUnitSymbol(SIUnitQuantity quantity)
        {
            return UnitSymbols[(int)quantity];
        }

        public static string GetSIUnitSymbol(SIUnitPrefix prefix, SIUnitQuantity quantity)
        {
            // Prefix first, then unit: Milli with SI_ElectricPotential gives "m" + "V" = "mV".
            return GetSIPrefixSymbol(prefix) + GetSIUnitSymbol(quantity);
        }
    }
}
