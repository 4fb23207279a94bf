namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Generic configuration interface for defining the interface between a settings manager and a other classes.
    /// </summary>
    public interface IDeviceConfiguration
    {
        #region properties

        /// <summary>
        /// Gets the settings unique name.
        /// </summary>
        string DeviceSettingsName { get; }
 
        /// <summary>
        /// Gets the serial no.
        /// </summary>
        string SerialNo { get; }
    
        /// <summary>
        /// Gets or sets the device alias.
        /// </summary>
        string DeviceAlias { get; set; }

        /// <summary>
        /// Gets or sets the output debug mask.
        /// </summary>
        LoggingCatagoryCLI OutputDebugMask { get; set; }

        /// <summary>
        /// Gets or sets the output logging mask.
        /// </summary>
        LoggingCatagoryCLI OutputLoggingMask { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to collate logs.
        /// </summary>
        bool CollateLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log moves.
        /// </summary>
        bool PositionLogging { get; set; }

        /// <summary>
        /// Gets or sets the software settings use option.
        /// </summary>
        SettingsUseOptionType LoadSettingsOption { get; set; }


        #endregion


        #region methods

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="persist">If set to <c>true</c> persist settings to hardware as well.</param>
        bool SaveConfiguration(bool persist);

        #endregion
    }
}
