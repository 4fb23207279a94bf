using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using System.Windows;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Keeps settings and actuator selection dialogs behind an interface so view models need no
    /// concrete windows.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        ///     Shows the settings dialog
        /// </summary>
        /// <param name="settings">The settings for a particular KPA device</param>
        /// <param name="version">The version of the hardware.</param>
        /// <param name="persist">
        ///     If true then the settings should be persisted, false otherwise.
        /// </param>
        /// <returns>true if successful, false otherwise</returns>
        bool ShowSettings(PositionAlignerConfiguration settings, Version version, out bool persist);

        /// <summary>
        /// Chooses the actuator settings to use for the given device and serial number; returns
        /// whether one was selected.
        /// </summary>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Shows the selection dialog for the given view model, owned by the parent window.
        /// </summary>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
