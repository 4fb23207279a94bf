/*
 * Splits a 16-bit value into its high and low bytes, and joins two bytes back into one value.
 */
namespace Thorlabs.MotionControl.KinesisSimulator
{
    public static class Helpers
    {
        public static ushort MakeShort(byte msb, byte lsb)
        {
            // For example, msb 0x12 and lsb 0x34 give 0x1234.
            return (ushort)((msb << 8) | lsb);
        }
        
        public static byte GetLSB(ushort input)
        {
            return (byte)(input & 0xFF);
        }
        
        public static byte GetMSB(ushort input)
        {
            return (byte)((input & 0xFF00) >> 8);
        }
    }
}
