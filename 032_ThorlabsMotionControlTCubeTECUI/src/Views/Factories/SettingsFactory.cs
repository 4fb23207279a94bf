/*
 * Opens the TEC settings dialog and the actuator selection dialog, each owned by the window that
 * holds the given control. ShowSettings wraps the configuration in a SettingsViewModel and reports
 * through persist whether the user chose to keep the settings. SelectActuator first tries to
 * choose the actuator automatically from the device name and shows the selection dialog only when
 * that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels.FactoryInterfaces;


namespace Thorlabs.MotionControl.TCube.TECUI.Views.Factories
{
    public class SettingsFactory: ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(TECConfiguration settings, out bool persist)
        {            
            var viewModel = new SettingsViewModel(settings);
            var settingsView = new SettingsView(Window.GetWindow(_control), viewModel, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            // A null dialog result counts as true.
            var result = settingsView.ShowDialog() ?? true;
            persist = viewModel.PersistSettings;
            return result;
        }

        public bool SelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var actuatorViewModel = AutoSelectActuator(settings, deviceName, device, serialNo);
            // A null result means auto-selection succeeded, so true is returned without showing a
            // dialog.
            if (actuatorViewModel == null) return true;
                        
            return UserSelectActuator(actuatorViewModel, Window.GetWindow(_control));
        }

        /// <summary>
        /// Returns null when the device name matched and an actuator was chosen; otherwise returns
        /// the view model for the user to pick from.
        /// </summary>
        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            SelectDeviceSettingsViewModel actuatorViewModel;
            {
                actuatorViewModel = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);

                //See if the stack name directly matches the actuator name and if so select that actuator
                if (actuatorViewModel.AutoSelectBasedOn(deviceName))
                    return null;
            }

            return actuatorViewModel;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            // The null check lets this method take AutoSelectActuator's result directly.
            if (selectSettingsViewModel == null) return true;

            var view = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            return view.ShowDialog() ?? true;
        }
    }
}
