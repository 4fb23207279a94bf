namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using DeviceManagerCLI;

    /// <summary>
	/// A view model class deriving from the <see cref="BaseDeviceViewModel" />. This class is the base class for all <b>standard</b> (1 channel per serial ID) hardware devices.
    /// </summary>
    /// <seealso cref="BaseDeviceViewModel" />
    /// <seealso cref="RackDeviceViewModel" />
    public class SingleDeviceViewModel : BaseDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDeviceViewModel"/> class.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="derivedName">Name of the derived device as e.g. defined by the PID of the connected stage device.</param>
		public SingleDeviceViewModel(SingleDeviceInfo deviceInfo, System.String derivedName = null)
            : base(deviceInfo)
        {
            // Null info is allowed here, leaving the software version unset.
            if (deviceInfo != null)
            {
                SoftwareVersion = deviceInfo.SoftwareVersion;
            }

            // An explicit derived name wins; otherwise the device name is used, and with null info
            // the name stays null.
            if (string.IsNullOrEmpty(derivedName))
            {
                if (deviceInfo != null)
                {
                    DerivedName = deviceInfo.Name;
                }
            }
            else
            {
                DerivedName = derivedName;
            }

            // The link is always enabled; with no name at all it points at the bare base address.
            HasHyperlink = true;
            HyperlinkAddress = THORLABS_URL + DerivedName;
        }

        /// <summary>
        /// Gets the name of the derived device as e.g. defined by the PID of the connected stage device.
        /// </summary>
        public string DerivedName { get; }

	    /// <summary>
	    /// Gets software version.
	    /// </summary>
	    public Version SoftwareVersion { get; }
    }
}
