namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// A channel inside a rack, connected by serial number through its parent.
    /// </summary>
    public interface IRackableDeviceCLI : IGenericDeviceCLI
    {
        /// <summary>
        /// Connects the device.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        void ConnectDevice(string serialNo);

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        void DisconnectDevice();

        /// <summary>
        /// Resets the device channel.
        /// </summary>
        void Reset();
    }
}
