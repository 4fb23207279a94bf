/*
 * Shows the T-Cube stepper's settings dialog and actuator chooser modally over the window that
 * holds the control given at construction, and passes the device's hardware version into each.
 * Selection is split in two: AutoSelectActuator returns null when it could choose without the
 * user, and UserSelectActuator shows the chooser only for a non-null view model. One
 * SelectActuator overload matches on the stored device settings name and honours a confirm flag.
 * The other matches on a name from the caller and makes the dialog decision itself.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.Views.Factories
{
    /// <summary>
    /// Opens the settings and actuator dialogs, owned by the window holding the control; the
    /// actuator lists are limited to the device's hardware version.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, out bool persist)
        {
            var vm = new SettingsViewModel(motorMoveSettings, hardwareVersion);
            // Two separate ConfigSettingsView instances go to the dialog, whose owner is the
            // control's window.
            var dialog = new MotorSettingsView(Window.GetWindow(_control), vm, new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            var showResult = dialog.ShowDialog();
            // Read after the dialog closes, so it holds the user's final persist choice.
            persist = vm.PersistSettings;
            return showResult ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect)
        {
            return UserSelectActuator(AutoSelectActuator(settings, confirm, device, serialNo, hardwareVersion, autoSelect), Window.GetWindow(_control));
        }

        /// <summary>
        /// Matches on the given name instead of the stored selection.
        /// </summary>
        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, int hardwareVersion, bool autoSelect)
        {
            // HardwareVersion is set in the initializer before Initialize runs, so the list is
            // built for that version.
            var viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, null) { HardwareVersion = hardwareVersion };
            viewModel.Initialize();
            // A match on deviceName returns true at once with no dialog; with no match, or with
            // autoSelect false, the user is asked.
            if (autoSelect && viewModel.AutoSelectBasedOn(deviceName))
            {
                return true;
            }
            return UserSelectActuator(viewModel, Window.GetWindow(_control));
        }

        /// <summary>
        /// Null when the actuator was chosen without the user; with confirm set the user is always
        /// asked.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect)
        {
            var viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, null) { HardwareVersion = hardwareVersion };
            viewModel.Initialize();
            // Auto-selection needs autoSelect true and confirm false. For example, autoSelect true
            // with confirm true skips the match and returns the view model, so the chooser is
            // shown.
            if (autoSelect && !confirm && viewModel.AutoSelectBasedOn(settings.DeviceSettingsName))
            {
                return null;
            }
            return viewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // A null view model means auto-selection already chose, so true is returned and no
                // dialog is shown.
                return true;
            }
            // A chooser closed with a null result counts as confirmed.
            return new SelectActuatorSettingsView(parent, selectActuatorViewModel).ShowDialog() ?? true;
        }
    }
}
