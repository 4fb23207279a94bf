namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IDeviceConfiguration interface for GUIDevice to ConfigureDevice
    /// </summary>
    public interface IDeviceConfiguration
    {
        /// <summary>
        /// Gets the device settings name.
        /// </summary>
        /// <value>The device settings name.</value>
        string DeviceSettingsName { get; }

        /// <summary>
        /// Gets the serial no.
        /// </summary>
        /// <value>The serial no.</value>
        string SerialNo { get; }

        /// <summary>
        /// Gets the device type ID.
        /// </summary>
        /// <value>The device type ID.</value>
        uint DeviceTypeID { get; }

        /// <summary>
        /// Gets the device data.
        /// </summary>
        /// <value>The device data.</value>
        string DeviceData { get; }

        /// <summary>
        /// Gets or sets the device alias.
        /// </summary>
        /// <value>The device alias.</value>
        string DeviceAlias { get; set; }

        /// <summary>
        /// Gets or sets the output debug mask.
        /// </summary>
        /// <value>The output debug mask.</value>
        LoggingCatagoryCLI OutputDebugMask { get; set; }

        /// <summary>
        /// Gets or sets the output logging mask.
        /// </summary>
        /// <value>The output logging mask.</value>
        LoggingCatagoryCLI OutputLoggingMask { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [collate logging].
        /// </summary>
        /// <value><c>true</c> if [collate logging]; otherwise, <c>false</c>.</value>
        bool CollateLogging
        {
            // The U1 marshalling makes this bool cross the native boundary as a single byte rather
            // than the default four-byte Win32 BOOL; the getter and setter must stay matched to
            // the native side.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            // The setter takes the same one-byte form as the getter, so a value written here reads
            // back unchanged across the boundary.
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        /// <summary>
        /// Gets or sets the load settings option.
        /// </summary>
        /// <value>The load settings option.</value>
        DeviceSettingsSectionBase.SettingsUseOptionType LoadSettingsOption { get; set; }

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        void SaveConfiguration([MarshalAs(UnmanagedType.U1)]bool persist);

        /// <summary>
        /// Gets the device reference.
        /// </summary>
        /// <returns>A reference to the deviceConfiguration.  Provides access to the underlying Collection Properties and Collection methods.</returns>
        DeviceReference GetDeviceReference();

    }
}
