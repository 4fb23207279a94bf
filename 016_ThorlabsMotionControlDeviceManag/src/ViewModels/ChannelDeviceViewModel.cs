namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using DeviceManagerCLI;

    /// <summary>
	/// A view model class deriving from the <see cref="BaseDeviceViewModel" />. This class is used by rack based device channels.
    /// </summary>
    /// <seealso cref="BaseDeviceViewModel" />
    /// <seealso cref="SingleDeviceViewModel" />
    public class ChannelDeviceViewModel : BaseDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelDeviceViewModel" /> class.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        public ChannelDeviceViewModel(ChannelDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            // Needs a non-null info, even though the base class allows null.
            ChannelNo = deviceInfo.ChannelNo;
        }

        /// <summary>
        /// Gets channel index number.
        /// </summary>
        public short ChannelNo { get; }
    }
}
