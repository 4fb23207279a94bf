/*
 * Opens the piezo settings dialog and the settings chooser as modal windows owned by the window
 * that holds the control given at construction. ShowSettings builds a SettingsViewModel from the
 * configuration, options, reset handler and closed-loop flag, and reports the user's persist
 * choice. SelectActuator first lets AutoSelectActuator match the connected actuator name and shows
 * the chooser only when that match fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views.Factories
{
    /// <summary>
    /// Opens the device's settings and settings selection dialogs over the window holding the given
    /// control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options, IResetParametersToDefaults resetParametersToDefaultsHandler, out bool persist, bool isClosedLoop)
        {
            var vm = new SettingsViewModel(settings, options, resetParametersToDefaultsHandler, isClosedLoop);
            var view = new SettingsView(Window.GetWindow(_control), vm, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            // A null dialog result counts as true; persist is read only after the dialog has
            // closed.
            var result = view.ShowDialog() ?? true;
            persist = vm.PersistSettings;
            return result;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, connectedActuator, device, serialNo);
            // The || stops early, so a null view model from auto-selection returns true with no
            // dialog.
            return vm == null || UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, connectedActuator, device, serialNo);
            // The connected actuator name is both a constructor input and the auto-select target;
            // a match returns null to show that no dialog is needed.
            return vm.AutoSelectBasedOn(connectedActuator) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // A null view model means a choice was already made, so true is returned without a
                // dialog.
                return true;
            }
            var view = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
            // A chooser closed with a null result counts as confirmed.
            return view.ShowDialog() ?? true;
        }
    }
}
