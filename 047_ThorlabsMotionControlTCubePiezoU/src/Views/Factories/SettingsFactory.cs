/*
 * Opens the T-Cube piezo dialogs with the window that contains the given control as owner.
 * ShowSettings builds a settings view model and view, shows the dialog modally, then reads the
 * persist choice from the view model. Actuator selection first tries automatic selection and shows
 * the selection dialog only when that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.PiezoUI.Views.Factories
{
    /// <summary>
    /// Opens the device's settings and settings selection dialogs over the window holding the given
    /// control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// The control whose containing window becomes the owner of each dialog.
        /// </summary>
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlMode, out bool persist)
        {
            var vm = new SettingsViewModel(settings, options, feedbackControlMode);
            // Two separate ConfigSettingsView instances are passed, one for each configuration
            // panel.
            var view = new SettingsView(Window.GetWindow(_control), vm, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            // A null dialog result counts as true.
            var result = view.ShowDialog() ?? true;
            // Read only after the dialog closes, so it reflects the user's final choice.
            persist = vm.PersistSettings;
            return result;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var vm = AutoSelectActuator(settings, connectedActuator, device, serialNo);
            // A null view model means automatic selection succeeded, so true is returned without
            // showing a dialog.
            return vm == null || UserSelectActuator(vm, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            // Returns null once AutoSelectBasedOn matches the device name. Otherwise it returns
            // the view model for the user to choose from.
            return vm.AutoSelectBasedOn(deviceName) ? null : vm;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // Nothing left to choose counts as success.
                return true;
            }
            var view = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
            // As in ShowSettings, a null dialog result counts as true.
            return view.ShowDialog() ?? true;
        }
    }
}
