/*
 * Opens the dialogs a laser source control uses to edit its settings and to choose an actuator
 * configuration. Each dialog is modal to the window that holds the control passed to the
 * constructor. Actuator selection first tries to pick a configuration automatically from the
 * device name and shows a dialog only when that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views.Factories
{
    public class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Kept only to find its containing window, which becomes the dialog owner each time a
        /// dialog opens.
        /// </summary>
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        #region ISettingsFactory implementation

        public bool ShowSettings(LaserSourceConfiguration settings, out bool persist)
        {
            var settingsViewModel = new SettingsViewModel(settings);
            // Two separate ConfigSettingsView instances are passed to the settings view.
            var settingsView = new SettingsView(Window.GetWindow(_control), settingsViewModel, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            bool? result = settingsView.ShowDialog();

            // Read after the dialog has closed, so it reflects the user's final choice.
            persist = settingsViewModel.PersistSettings;

            // A null dialog result counts as true.
            return result ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            SelectDeviceSettingsViewModel vm = AutoSelectActuator(settings, deviceName, device, serialNo);
            // A null view model means AutoSelectActuator already picked a configuration, so no
            // dialog is needed.
            if (vm == null) return true;    // auto selected

            return UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            bool autoSelected = vm.AutoSelectBasedOn(deviceName);
            // Returning null signals success, so callers test for null rather than for a flag.
            return autoSelected ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            // Follows the same convention as SelectActuator: a null view model counts as an
            // automatic selection.
            if (selectActuatorViewModel == null) return true; // auto selected so return true

            var selectActuatorView = new SelectDeviceSettingsView(parent, selectActuatorViewModel);

            bool? result = selectActuatorView.ShowDialog();

            // As in ShowSettings, null counts as true; only an explicit false result returns
            // false.
            return result ?? true;
        }


        #endregion

    }
}
