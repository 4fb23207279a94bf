/*
 * Opens the quad's settings dialogs, each owned by the window that holds the given control.
 * ShowSettings edits a QuadConfiguration in a SettingsView and reports through persist whether the
 * user chose to keep the settings. SelectActuator first tries to pick an actuator configuration
 * automatically from the device name, and shows the selection dialog only when that fails. A null
 * dialog result counts as true throughout.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.QuadUI.Views.Factories
{
    /// <summary>
    /// Opens the quad settings dialogs, owned by the window holding the given control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(QuadConfiguration settings, Version version, out bool persist)
        {
            SettingsViewModel vm = new SettingsViewModel(settings, version);
            // Two separate ConfigSettingsView instances are passed, so each place that takes one
            // gets its own control.
            SettingsView sw = new SettingsView(Window.GetWindow(_control), vm,
                                               new DeviceSettingsFactoryFactory(),
                                               new ConfigSettingsView(),
                                               new ConfigSettingsView());

            bool show = sw.ShowDialog() ?? true;
            // Read after the dialog closes, so persist reflects the view model's final state
            // whatever result the dialog returned.
            persist = vm.PersistSettings;
            return show;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, deviceName, device, serialNo);
            // A null from AutoSelectActuator means the choice was made automatically, so true is
            // returned with no dialog.
            return vm == null ? true : UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            // The view model is returned only when the automatic choice based on the device name
            // fails and the user still has to choose.
            return vm.AutoSelectBasedOn(deviceName) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            // A null view model counts as success, which matches SelectActuator's automatic case,
            // so AutoSelectActuator's result can be passed straight in.
            if (selectSettingsViewModel == null) return true;
            SelectDeviceSettingsView dv = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            return dv.ShowDialog() ?? true;
        }
    }
}
