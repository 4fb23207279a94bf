using System;
using System.Linq;

using Thorlabs.MotionControl.Tools.Common;

// ReSharper disable once CheckNamespace
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// This is the abstract base class for managing device connections.
    /// </summary>
    public abstract partial class ThorlabsConnectionManager
    {
        /// <summary>
        /// This describes the current communications status of the device.
        /// </summary>
        public enum CommsStatusType
        {
            OK,
            Timeout,
            Error
        };


        /// <summary>
        /// Tracks the connection states.
        /// </summary>
        public enum ConnectionStates
        {
            /// <summary>The disconnected doesn't necessarily mean anything wrong except it isn't connected right now.</summary>
            [StringValue("Disconnected")]Disconnected,
            /// <summary>The connecting state is active  but we don't know if this will fail or succed.</summary>
            [StringValue("Connecting")]Connecting,
            /// <summary>The Pre-Connecting state should only be used for Kinesis USB Port. This is a time when host controller has been instructed to connect but the connection has not been checked so could still fail.</summary>
            [StringValue("Connecting")]PreConnecting,
            /// <summary>The connected</summary>
            [StringValue("Connected")]Connected,
            [StringValue("Uninitialized")]Uninitialized,
            [StringValue("Unavailable")]Unavailable,
            [StringValue("Partially Connected")]PartiallyConnected,
            [StringValue("Connection Fault")]ConnectionFault,
            [StringValue("USB Power Connected")]USBPowerConnected,
            [StringValue("None")]None
        };

        /// <summary>
        /// Values start at 1, so default(DeviceTypes) is 0 and matches no named member.
        /// </summary>
        public enum DeviceTypes
        {
            UknownTypeDevice = 0,
            MultiDevice = 1,
            SingleDevice = 2,
            MultiDeviceChannel = 3
        }

        /// <summary>
        /// Event args for the connection state changed delegate.
        /// </summary>
        public class ConnectionStateChangedEventArgs : EventArgs
        {
            private readonly bool _isConnected;
            private readonly ConnectionStates _connectionState;
            private readonly int _connectingTimeSeconds;

            public ConnectionStateChangedEventArgs(bool isConnected, ConnectionStates connectionState, int connectingTimeSeconds)
            {
                _isConnected = isConnected;
                _connectionState = connectionState;
                _connectingTimeSeconds = connectingTimeSeconds;
            }

            /// <summary>
            /// The connecting time defaults to 0 seconds.
            /// </summary>
            public ConnectionStateChangedEventArgs(bool isConnected, ConnectionStates connectionState)
            {
                _isConnected = isConnected;
                _connectionState = connectionState;
                _connectingTimeSeconds = 0;
            }

            public bool IsConnected => _isConnected;
            public ConnectionStates ConnectionState => _connectionState;
            public int ConnectingSeconds => _connectingTimeSeconds;
        }

        /// <summary>
        /// This delegate is the one that is called whenever a connection state changes and is called on the thread used by IHostControllerClass.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public delegate void ConnectionStateChangedDelegate(object sender, ConnectionStateChangedEventArgs e);

        /// <summary>
        /// USB state is tracked apart from IsConnected. The event reports both, so the two can
        /// differ.
        /// </summary>
        private ConnectionStates _usbConnected;

        protected ThorlabsConnectionManager()
        {
            // Starting at Connecting means a first SetUSBConnectionState(Connecting, ...) raises
            // no event.
            _usbConnected = ConnectionStates.Connecting;
        }

        public abstract bool IsConnected { get; }
        public abstract CommsStatusType CommsStatus { get; }
        public abstract DeviceTypes DeviceType { get; }


        /// <summary>
        /// This is the event raised when the connection state has changed.
        /// </summary>
        public virtual event ConnectionStateChangedDelegate ConnectionStateChanged;

        /// <summary>
        /// Raises the <see cref="E:ConnectionStateChanged" /> event when the connection state has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // The handler is copied to a local before the null check, so an unsubscribe on another
            // thread between check and call cannot cause a null reference.
            ConnectionStateChangedDelegate temp = ConnectionStateChanged;
            temp?.Invoke(sender, e);
        }

        /// <summary>
        /// Sets the USB connection state, raising <see cref="E:ConnectionStateChanged" /> when it changes.
        /// </summary>
        /// <param name="state">The new state.</param>
        /// <param name="delayTime">The connecting time in seconds.</param>
        public virtual void SetUSBConnectionState(ConnectionStates state, int delayTime)
        {
            // The event is raised only on a real change. A repeated state is ignored, and its
            // delayTime is discarded with it.
            if (_usbConnected != state)
            {
                _usbConnected = state;
                // IsConnected comes from the derived class and is read at raise time. It is not
                // derived from the new state.
                OnConnectionStateChanged(this, new ConnectionStateChangedEventArgs(IsConnected, state, delayTime));
            }
        }

        /// <summary>
        /// Initializes the USB connection state from the current connection.
        /// </summary>
        public virtual void InitializeUSBConnectionState()
        {
            // Sets the field without raising the event. A live connection starts at Connecting
            // rather than Connected, so a later change to Connected still fires.
            _usbConnected = IsConnected ? ConnectionStates.Connecting : ConnectionStates.Disconnected;
        }

        /// <summary>
        /// Gets the connection state, which is disconnected whenever communications are not OK.
        /// </summary>
        public virtual ConnectionStates GetConnectionState()
        {
            // Timeout or Error overrides the tracked USB state and reports Disconnected.
            if (CommsStatus != CommsStatusType.OK)
            {
                return ConnectionStates.Disconnected;
            }
            return USBConnected;
        }

        /// <summary>
        /// Virtual, so an override changes what GetConnectionState returns when comms are OK.
        /// </summary>
        public virtual ConnectionStates USBConnected => _usbConnected;

    }
}
