/*
 * Opens modal WPF dialogs for solenoid settings, owned by the window that holds the given control.
 * ShowSettings wraps the configuration in a SettingsViewModel and shows SettingsView with a
 * ConfigSettingsView in both editor slots. It returns the dialog result and reports whether the
 * user chose to persist. SelectActuator first tries automatic selection by device name and shows
 * the selection dialog only when that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.Views.Factories
{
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
                new ConfigSettingsView(), new ConfigSettingsView()); //Pass in one view for no specific settings editor
            // A null dialog result, meaning no DialogResult was set, counts as success.
            var success = settingsView.ShowDialog() ?? true;
        
            // Read after the modal dialog has closed, so it holds the user's final choice.
            persist = settingsViewModel.PersistSettings;

            return success;
        }

        public bool SelectActuator(SolenoidConfiguration settings, string deviceName, string device, string serialNo)
        {
            var selectSettingsViewModel = AutoSelectActuator(settings, deviceName, device, serialNo);

            // Automatic selection worked, so no dialog is shown and the call succeeds.
            if (selectSettingsViewModel == null)
                return true;

            return UserSelectActuator(selectSettingsViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var selectSettingsViewModel = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);

            //Returns null if automatic otherwise needs to bring up user view to select options
            return selectSettingsViewModel.AutoSelectBasedOn(deviceName) ? null : selectSettingsViewModel;
        }

        /// <summary>
        /// A null view model returns true without a dialog, the same as a successful automatic
        /// selection.
        /// </summary>
        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            //Just return so we keep using the default
            if (selectSettingsViewModel == null)
                return true;

            var selectSettingsView = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            // Closing without a dialog result is treated as true, as in ShowSettings.
            return selectSettingsView.ShowDialog() ?? true;
        }

    }
}
