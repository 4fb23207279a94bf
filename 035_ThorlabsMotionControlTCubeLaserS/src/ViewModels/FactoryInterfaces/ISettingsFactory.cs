namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Dialog services that the display view model uses to show, choose and confirm device
    /// settings; each call returns whether the settings should be applied to the device.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Show the device settings dialog and hand back whether the user wishes to persist the settings as new defaults.
        /// </summary>
        /// <param name="settings">The configuration of the device.</param>
        /// <param name="persist">Out parameter that is whether the settings should persist as defaults.</param>
        /// <returns>Whether to implement the settings parameter on the actual device or not. False indicates that the user cancelled.</returns>
        bool ShowSettings(LaserSourceCLI.LaserSourceConfiguration settings, out bool persist);

        /// <summary>
        /// Show the Select Settings User Control.
        /// </summary>
        /// <param name="settings">The configuration of the device and its settings.</param>
        /// <param name="connectedActuator">The connected actuator type name.</param>
        /// <param name="device">The device name.</param>
        /// <param name="serialNo">The device serial number.</param>
        /// <returns>Whether to implement the settings parameter on the actual device or not.</returns>
        bool SelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Hands back the results of an auto select view model determining if autoselection is feasible.
        /// </summary>
        /// <param name="settings">The configuration of the device and its settings.</param>
        /// <param name="connectedActuator">The connected actuator type name.</param>
        /// <param name="device">The device name.</param>
        /// <param name="serialNo">The device serial number.</param>
        /// <remarks>
        /// Null indicates no new settings should be selected.
        /// </remarks>
        DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel AutoSelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Ask the user what the settings should be.
        /// </summary>
        /// <param name="selectActuatorViewModel">The view model used to select the settings.</param>
        /// <param name="parent">The parent window.</param>
        /// <returns>True if the settings have changed.</returns>
        bool UserSelectActuator(DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
