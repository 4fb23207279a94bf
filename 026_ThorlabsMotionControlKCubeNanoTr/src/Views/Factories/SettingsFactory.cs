/*
 * Opens the modal dialogs for editing NanoTrak configuration settings and for choosing actuator
 * settings, each owned by the window that contains the control given at construction. Actuator
 * selection first tries automatic selection by device name and shows a dialog only when that does
 * not succeed.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Views.Factories
{
    public class SettingsFactory : ISettingsFactory
    {
        private readonly System.Windows.Controls.UserControl _control;

        public SettingsFactory(System.Windows.Controls.UserControl control)
        {
            _control = control;
        }


        /// <summary>
        /// Shows the settings dialog modally, then reports through persist whether the view model
        /// asked for the settings to be kept; a null dialog result counts as true.
        /// </summary>
        public bool ShowSettings(NanoTrakConfiguration settings, IXYScanner scanner, Version version, out bool persist)
        {
            SettingsViewModel viewModel = new SettingsViewModel(settings, scanner, version);
            ConfigSettingsView desiredConfigSettingsView = new ConfigSettingsView();
            // Two separate ConfigSettingsView instances are needed, one for the desired settings
            // and one for the contributed settings.
            ConfigSettingsView contributedConfigSettingsView = new ConfigSettingsView();
            SettingsView view = new SettingsView(System.Windows.Window.GetWindow(_control), viewModel, new DeviceSettingsFactoryFactory(), desiredConfigSettingsView, contributedConfigSettingsView);
            bool? returnValue = view.ShowDialog();
            persist = viewModel.PersistSettings;
            return returnValue.GetValueOrDefault(true);
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel selectSettingsViewModel = AutoSelectActuator(settings, deviceName, device, serialNo);
            if (selectSettingsViewModel == null)
            {
                // A null view model means automatic selection succeeded, so true is returned
                // without any dialog.
                return true;
            }
            return UserSelectActuator(selectSettingsViewModel, System.Windows.Window.GetWindow(_control));
        }


        public Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel selectSettingsViewModel = new Thorlabs.MotionControl.DeviceManagerUI.ViewModels.
                SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);


            // On success null is returned so callers know no user choice is needed; otherwise the
            // prepared view model goes back for the dialog.
            if (selectSettingsViewModel.AutoSelectBasedOn(deviceName))
            {
                return null;
            }

            return selectSettingsViewModel;
        }

        public bool UserSelectActuator(Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel selectSettingsViewModel, System.Windows.Window parent)
        {
            // Null input returns true without showing a dialog, matching the automatic case in
            // SelectActuator.
            if (selectSettingsViewModel == null)
            {
                return true;
            }
            Thorlabs.MotionControl.DeviceManagerUI.Views.SelectDeviceSettingsView view = new Thorlabs.MotionControl.DeviceManagerUI.Views.SelectDeviceSettingsView(parent, selectSettingsViewModel);
            bool? dialogResult = view.ShowDialog();
            // A null dialog result counts as accepted.
            return dialogResult.GetValueOrDefault(true);
        }
    }
}
