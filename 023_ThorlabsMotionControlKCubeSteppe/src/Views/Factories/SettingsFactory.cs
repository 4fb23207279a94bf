/*
 * Opens the stepper's modal dialogs, each owned by the window that holds the control given at
 * construction. ShowSettings wraps the move settings in a SettingsViewModel, shows
 * MotorSettingsView with two config pages, and reports back whether to persist. SelectActuator
 * chains AutoSelectActuator into UserSelectActuator: the first returns null when the default stage
 * picks the actuator, and the second shows the selection dialog only for a non-null view model.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.Views.Factories
{
    /// <summary>
    /// Opens the settings and actuator dialogs, owned by the window holding the control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, int hardwareVersion, int connectedActuator, out bool persist)
        {
            var vm = new SettingsViewModel(motorMoveSettings, version, hardwareVersion, connectedActuator);
            // Window.GetWindow returns null when the control is not yet inside a window, and the
            // dialog then has no owner.
            var dialog = new MotorSettingsView(Window.GetWindow(_control), vm, new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            var showResult = dialog.ShowDialog();
            // Read after the dialog has closed, so it holds the user's final choice.
            persist = vm.PersistSettings;
            // ShowDialog gives null when no dialog result was set; that case counts as success and
            // returns true.
            return showResult ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect)
        {
            return UserSelectActuator(AutoSelectActuator(settings, connectedActuator, defaultStage, device, serialNo, autoSelect), Window.GetWindow(_control));
        }

        /// <summary>
        /// Null when the actuator was chosen without the user.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect)
        {
            var selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, defaultStage, DisplayTypeEnum.Full);
            // Initialize receives the connected actuator before any automatic choice is tried.
            selectActuatorViewModel.Initialize(connectedActuator);
            // With autoSelect false the match is never attempted, because && stops early, so the
            // user is always asked.
            if (autoSelect && selectActuatorViewModel.AutoSelectBasedOn(defaultStage))
            {
                return null;
            }
            return selectActuatorViewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // Null means the actuator was already chosen, so no dialog is shown and the
                // selection counts as accepted.
                return true;
            }
            // A dialog closed without a result also counts as accepted.
            return new SelectActuatorSettingsView(parent, selectActuatorViewModel).ShowDialog() ?? true;
        }
    }
}
