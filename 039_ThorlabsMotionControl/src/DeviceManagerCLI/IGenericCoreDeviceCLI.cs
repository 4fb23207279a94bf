/*
 * Contract for a single connectable device: connect, disconnect or shut it down, report its
 * identity, busy and connection state, and raise events when the connection state changes or a
 * device error is reported. Implementations are disposable.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Runtime.InteropServices;

    public interface IGenericCoreDeviceCLI : IDisposable
    {
        event ThorlabsConnectionManager.ConnectionStateChangedDelegate ConnectionStateChanged;
        event DeviceErrorUpdateDelegate DeviceErrorUpdate;

        /// <summary>
        /// Bool getters use one-byte marshalling, so the value keeps a single-byte layout across
        /// interop.
        /// </summary>
        bool IsDeviceBusy { [return: MarshalAs(UnmanagedType.U1)] get; }

        string DeviceID { get; }
        string SerialNo { get; }
        short DeviceTypeNo { get; }

        bool UsesActuators { [return: MarshalAs(UnmanagedType.U1)] get; }
        
        bool IsActuator { [return: MarshalAs(UnmanagedType.U1)] get; }
        
        bool IsConnected { [return: MarshalAs(UnmanagedType.U1)] get; }
        
        ThorlabsConnectionManager.CommsStatusType CommsStatus { get; }
        
        ThorlabsConnectionManager.DeviceTypes DeviceType { get; }

        void ForwardException(object sender, ExceptionUpdateEventArgs exceptionArgs);

        void ShutDown();

        /// <summary>
        /// Both connect methods take the same device string, and the contract states no further
        /// difference between them.
        /// </summary>
        void Connect(string device);

        void ConnectDevice(string device);

        /// <summary>
        /// Use this overload; the parameterless Disconnect is marked obsolete and points callers
        /// here.
        /// </summary>
        void Disconnect([MarshalAs(UnmanagedType.U1)] bool shutDown);
        [Obsolete("Disconnect() is deprecated, please use Disconnect(bool shutDown) instead.")]
        void Disconnect();

        string DeviceName { get; }

        void ResetConnection(string serialNo);

        void SetUSBConnectionState(ThorlabsConnectionManager.ConnectionStates state, int delayTime);
        void InitializeUSBConnectionState();
        ThorlabsConnectionManager.ConnectionStates GetConnectionState();

        ThorlabsConnectionManager.ConnectionStates USBConnected { get; }
        DeviceInfo GetDeviceInfo();
    }
}
