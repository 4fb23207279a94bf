/*
 * Lays out hardware identity data as one packed, sequential unmanaged record, so the fields sit
 * back to back with no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct TLI_HardwareInformation
    {
        public UInt32 _serialNumber;
        /// <summary>
        /// An inline 8-byte buffer; the whole struct marshals to 4+8+2+4+48+10+2+2+2+2 = 84 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] _modelNumber;
        public UInt16 _type;
        public UInt32 _firmwareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] _notes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public Byte[] _deviceDependantData;
        public UInt16 _identNumber;
        public UInt16 _hardwareVersion;
        public UInt16 _modificationStateVersion;
        public UInt16 _numberOfChannels;
    }
}
