using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Creates the settings dialogs for a solenoid; implementations decide how and whether the user
    /// is asked.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Returns true if the user accepted the settings; persist then tells whether they should
        /// also be stored on the device.
        /// </summary>
        bool ShowSettings(SolenoidConfiguration settings, out bool persist);
        /// <summary>
        /// Shows the selection dialog immediately; returns true when a configuration was chosen and
        /// should be applied.
        /// </summary>
        bool SelectActuator(SolenoidConfiguration settings, string connectedActuator,
            string device, string serialNo);

        /// <summary>
        /// Gets the Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel which may contain selectable settings
        /// </summary>
        /// <param name="settings">The current KCube settings</param>
        /// <param name="connectedActuator">The current settings file name</param>
        /// <param name="device">The complete device name</param>
        /// <param name="serialNo">The device serial number</param>
        /// <returns>The select settings view model or null if not required</returns>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator,
            string device, string serialNo);

        /// <summary>
        /// Completes the device settings selection process with user input (if required)
        /// </summary>
        /// <param name="selectActuatorViewModel">Gets the view model to show as the dialog</param>
        /// <param name="parent">The parent window</param>
        /// <returns>True if the settings were changed and saved as default</returns>
         bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
