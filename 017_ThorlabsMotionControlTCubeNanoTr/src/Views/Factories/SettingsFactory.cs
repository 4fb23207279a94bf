/*
 * Opens the NanoTrak settings and actuator selection dialogs for a view model, each parented to
 * the window that holds the stored control. ShowSettings wraps the configuration and version in a
 * SettingsViewModel, shows it modally, and reports both the dialog result and the persist choice.
 * SelectActuator first tries AutoSelectActuator, and it shows the selection dialog only when
 * automatic selection does not succeed.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.Views.Factories
{
    /// <summary>
    /// Opens the NanoTrak settings dialogs, owned by the window holding the given control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Window.GetWindow looks up this control's containing window on each call, so dialogs
        /// follow wherever the control is hosted at that moment.
        /// </summary>
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(NanoTrakConfiguration settings, Version version, out bool persist)
        {
            SettingsViewModel vm = new SettingsViewModel(settings, version);
            // Two separate ConfigSettingsView instances fill the two page arguments.
            SettingsView sw = new SettingsView(Window.GetWindow(_control), vm,
                                               new DeviceSettingsFactoryFactory(),
                                               new ConfigSettingsView(),
                                               new ConfigSettingsView());

            // ShowDialog returns bool?, and a null result counts as true; PersistSettings is read
            // after the dialog closes, so it holds the user's final choice.
            bool show = sw.ShowDialog() ?? true;
            persist = vm.PersistSettings;
            return show;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, connectedActuator, device, serialNo);
            // A null view model means automatic selection succeeded, so the method returns true
            // and shows no dialog.
            return vm == null ? true : UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, connectedActuator, device, serialNo);
            // Returns null when AutoSelectBasedOn accepts the connected actuator, and otherwise
            // returns the unresolved view model for UserSelectActuator to show.
            return vm.AutoSelectBasedOn(connectedActuator) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            // A null view model counts as already selected, and a null ShowDialog result also
            // counts as true.
            if (selectActuatorViewModel == null) return true;
            SelectDeviceSettingsView dv = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
            return dv.ShowDialog() ?? true;
        }
    }
}
