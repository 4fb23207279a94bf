using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Keeps the settings and settings selection dialogs behind an interface so the view model needs
    /// no concrete windows.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Shows the settings dialog; persist reports whether the settings are to be saved.
        /// </summary>
        bool ShowSettings(QuadConfiguration settings, Version version, out bool persist);

        /// <summary>
        /// Chooses the settings to use for the device; returns whether one was selected.
        /// </summary>
        bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo);

        /// <summary>
        /// Null when the settings were selected automatically, else the view model to choose from.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo);

        bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent);
    }
}
