namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using DeviceManagerCLI;

    /// <summary>
    /// Class for the rack device view model.
    /// </summary>
    public class RackDeviceViewModel : BaseDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RackDeviceViewModel"/> class.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        public RackDeviceViewModel(RackDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            // Unlike the single-device view model, this constructor reads the info directly and so
            // needs a non-null info.
            SoftwareVersion = deviceInfo.SoftwareVersion;
            NumChannels = deviceInfo.NumChannels;
            HasHyperlink = true;
            // The link uses the device's own name, which is empty when the info holds no name.
            HyperlinkAddress = THORLABS_URL + Name;
        }

        /// <summary>
        /// Gets software version.
        /// </summary>
        public Version SoftwareVersion { get; }

        /// <summary>
        /// Gets number of hardware channels supported by device.
        /// </summary>
        public ushort NumChannels { get; }
    }
}
