/*
 * Opens the laser diode dialogs, each owned by the window containing the control. ShowSettings
 * differs from the other devices in also passing the KCubeLaserDiodeModel into SettingsViewModel,
 * and it reports whether to persist. SelectActuator returns true at once when AutoSelectActuator
 * matches settings from the device name; otherwise it shows the selection dialog. Dialogs closed
 * without a result count as accepted.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.Views.Factories
{
    /// <summary>
    /// Opens the laser diode settings and device selection dialogs, owned by the window that holds
    /// the given control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(LaserDiodeConfiguration settings, KCubeLaserDiodeModel laserDiodeModel, out bool persist)
        {
            var settingsViewModel = new SettingsViewModel(settings, laserDiodeModel);
            // Two separate ConfigSettingsView instances are passed as the dialog's pages, and
            // Window.GetWindow gives null if the control has no window yet.
            var settingsView = new SettingsView(Window.GetWindow(_control), settingsViewModel, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            bool? result = settingsView.ShowDialog();
            // Read after the modal dialog returns, so it carries the user's final choice.
            persist = settingsViewModel.PersistSettings;
            // A null result, meaning no DialogResult was set, counts as success.
            return result ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            SelectDeviceSettingsViewModel vm = AutoSelectActuator(settings, deviceName, device, serialNo);
            // A null view model means the match already succeeded, so no dialog is needed.
            if (vm == null) return true;

            return UserSelectActuator(vm, Window.GetWindow(_control));
        }

        /// <summary>
        /// Returns null when the settings were matched from the device name; otherwise the view
        /// model for the user to choose from.
        /// </summary>
        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            // The same device name serves both to build the view model and as the key for the
            // automatic match.
            return vm.AutoSelectBasedOn(deviceName) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            // Accepting null here keeps direct callers consistent with SelectActuator.
            if (selectActuatorViewModel == null) return true;

            var selectActuatorView = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
            return selectActuatorView.ShowDialog() ?? true;
        }
    }
}
