/*
 * Describes where a device's settings came from and whether they are valid, and lets callers read
 * or change an internal version number.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;


    public interface IDeviceSettingsBase
    {
        /// <summary>
        /// Each bool getter here is marshalled as a one-byte value.
        /// </summary>
        bool IsUploadedSettings { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsDefaultSettings { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsCustomSettings { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsValidSettings { [return: MarshalAs(UnmanagedType.U1)] get; }
        int InternalVersion { get; set; }
    }
}
