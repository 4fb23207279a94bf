/*
 * Holds a three-byte version and converts it to and from a packed integer, with major in bits
 * 16–23, minor in bits 8–15 and revision in bits 0–7.
 */
using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class DeviceVersion
    {
        //Public Properties
        public byte Revision { get; private set; }

        public byte Minor { get; private set; }

        public byte Major { get; private set; }

        public DeviceVersion(UInt32 version)
        {
            // The byte casts drop any bits above bit 23.
            Major = (byte)(version >> 16);
            Minor = (byte)((version >> 8) & 0xFF);
            Revision = (byte)(version & 0xFF);
        }

        public DeviceVersion(byte major = 0, byte minor = 0, byte revision = 0)
        {
            Major = major;
            Minor = minor;
            Revision = revision;
        }

        public UInt32 ToUInt32()
        {
            // Example: major 2, minor 3 and revision 4 give 0x020304, which is 131844.
            return ((UInt32) Major << 16) | ((UInt32) Minor << 8) | Revision;
        }
    }
}
