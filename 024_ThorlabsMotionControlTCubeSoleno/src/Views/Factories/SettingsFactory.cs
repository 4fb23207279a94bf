/*
 * Opens the solenoid's dialogs. ShowSettings edits a SolenoidConfiguration through
 * SettingsViewModel and SettingsView and reports back whether to persist. SelectActuator first
 * lets AutoSelectActuator match settings from the device name, and it shows
 * SelectDeviceSettingsView only when that match fails. A null ShowDialog result counts as success
 * in every case.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.Views.Factories
{
    /// <summary>
    /// Opens the settings and device-selection dialogs owned by the window that contains the given control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(SolenoidConfiguration settings, out bool persist)
        {
            var settingsViewModel = new SettingsViewModel(settings);
            var settingsView = new SettingsView(Window.GetWindow(_control), settingsViewModel, new DeviceSettingsFactoryFactory(),
                new ConfigSettingsView(), new ConfigSettingsView());
            // With no DialogResult set, ShowDialog returns null and the dialog is treated as
            // accepted.
            var success = settingsView.ShowDialog() ?? true;
            // Read after the dialog has closed, so it reflects the user's last choice.
            persist = settingsViewModel.PersistSettings;
            return success;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var selectSettingsViewModel = AutoSelectActuator(settings, deviceName, device, serialNo);
            // No view model means the name matched, so there is nothing to ask the user.
            if (selectSettingsViewModel == null)
                return true;

            return UserSelectActuator(selectSettingsViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var selectSettingsViewModel = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            // The device name is both given to the view model and used as the match key.
            return selectSettingsViewModel.AutoSelectBasedOn(deviceName) ? null : selectSettingsViewModel;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            // This null check repeats the one in SelectActuator, so a direct caller gets the same
            // accepted result.
            if (selectSettingsViewModel == null)
                return true;

            var selectSettingsView = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            return selectSettingsView.ShowDialog() ?? true;
        }
    }
}
