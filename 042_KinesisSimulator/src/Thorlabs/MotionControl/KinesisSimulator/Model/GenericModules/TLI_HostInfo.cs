/*
 * Packs a host ID and two 32-bit version numbers into 2+4+4 = 10 bytes, since Pack = 1 adds no
 * padding.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct TLI_HostInfo
    {
        public UInt16 hostID;
        public UInt32 softwareVersion;
        public UInt32 protocolVersion;
    }
}
