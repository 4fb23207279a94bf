/*
 * Groups a motor's settings sections, such as encoder, homing, jog, control, limits, physical and
 * rotation, as read-only properties on top of the base device settings, and adds two writable
 * flags and a physical settings update from another instance.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.DeviceManagerCLI;

    public interface IMotorDeviceSettings : IDeviceSettingsBase
    {
        EncoderSettings Encoder { get; }
        HomeSettings Home { get; }
        JogSettings Jog { get; }
        ControlSettings Control { get; }
        LimitSettings Limit { get; }
        PhysicalSettings Physical { get; }
        MiscSettings Misc { get; }

        NonDeviceSettings NonDevice { get; }

        DriveArraySettings MotorDriveSettingsArray { get; }

        RotationSettings Rotation { get; }

        /// <summary>
        /// EncoderFitted and CanUseCalibrationData are the only settable properties declared here,
        /// both marshalled as one-byte booleans.
        /// </summary>
        bool EncoderFitted { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        bool CanUseCalibrationData { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        void UpdatePhysicalSettings(IMotorDeviceSettings source);
    }
}
