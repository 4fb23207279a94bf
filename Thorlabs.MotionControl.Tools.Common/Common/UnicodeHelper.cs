/*
 * Turns a named special character into a char by casting its enum value.
 */
namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// The special characters shown in unit texts; each enum value is its character's code.
    /// </summary>
    public static class UnicodeHelper
    {
        /// <summary>
        /// Aliases hold the same value as their member, so Degree, Degrees, DegreeSign and
        /// degree_sign all give one character.
        /// </summary>
        public enum UnicodeChar
        {
            Whitespace = 0x0020,
            Degree = 0x00B0,
            Degrees = Degree,
            DegreeSign = Degree,
            degree_sign = Degree,
            Micro = 0x00B5,
            MultiplicationSign = 0x00D7,
            GreekCapitalLetterOmega = 0x03A9,
            GreekSmallLetterMu = 0x03BC,
            Mu = GreekSmallLetterMu,
            MathMu = GreekSmallLetterMu,
            Omega_Lower = 0x03C9,
            LeftwardsArrowFromBar = 0x21A4,
            PositiveInfinity = 0x221E,
        }

        public static char GetUnicodeChar(UnicodeChar unicodeChar)
        {
            // Every value is below 0x10000, so the cast to a 16-bit char keeps the whole code.
            return (char)unicodeChar;
        }
    }
}
