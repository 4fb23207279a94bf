/*
 * Opens the settings and actuator-selection dialogs for a position aligner, with the window that
 * holds the given control as their parent. ShowSettings reports the dialog result and, through an
 * out value, whether the settings are to be persisted. SelectActuator first tries to select
 * automatically from the device name and opens the selection dialog only if that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views.Factories
{
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(PositionAlignerConfiguration settings, Version version, out bool persist)
        {
            SettingsViewModel vm = new SettingsViewModel(settings, version);
            SettingsView sw = new SettingsView(Window.GetWindow(_control), vm,
                                               new DeviceSettingsFactoryFactory(),
                                               new ConfigSettingsView(),
                                               new ConfigSettingsView());

            // A null result counts as true, the same as an accepted dialog.
            bool show = sw.ShowDialog() ?? true;
            // This is read from the view model only after the modal dialog has closed, so it holds
            // the user's final choice.
            persist = vm.PersistSettings;
            return show;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, deviceName, device, serialNo);
            // A null view model means the automatic selection succeeded, so true is returned
            // without showing any dialog.
            return vm == null ? true : UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            // Returns null when automatic selection succeeds, and otherwise the prepared view
            // model, ready for UserSelectActuator.
            return vm.AutoSelectBasedOn(deviceName) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            // A null view model is treated as a selection that is already complete.
            if (selectSettingsViewModel == null) return true;
            SelectDeviceSettingsView dv = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            return dv.ShowDialog() ?? true;
        }
    }
}
