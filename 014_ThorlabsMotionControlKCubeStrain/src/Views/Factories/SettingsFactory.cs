/*
 * Shows modal dialogs owned by the window that contains the given control: the settings dialog,
 * and the actuator selection dialog when no actuator can be chosen automatically. SelectActuator
 * chains the two selection steps. AutoSelectActuator tries to pick settings from the connected
 * actuator and returns a view model only when that fails. UserSelectActuator then shows that view
 * model in a dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.Views.Factories
{
    /// <summary>
    /// Opens the strain gauge's settings and settings selection dialogs over the window holding the
    /// given control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(StrainGaugeConfiguration settings, out bool persist)
        {
            var vm = new SettingsViewModel(settings);
            var view = new SettingsView(Window.GetWindow(_control), vm, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            // A null dialog result counts as accepted. persist is read from the view model after
            // the dialog closes, whatever the result was.
            var result = view.ShowDialog() ?? true;
            persist = vm.PersistSettings;
            return result;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, connectedActuator, device, serialNo);
            // A null view model means the automatic choice worked, so no dialog opens and true is
            // returned.
            return vm == null || UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, connectedActuator, device, serialNo);
            // Returns null on success, so callers can tell whether the user must still choose.
            return vm.AutoSelectBasedOn(connectedActuator) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // With nothing left for the user to choose, selection counts as done.
                return true;
            }
            var view = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
            return view.ShowDialog() ?? true;
        }
    }
}
