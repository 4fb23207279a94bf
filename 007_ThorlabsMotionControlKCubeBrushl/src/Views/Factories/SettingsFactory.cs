/*
 * Shows the modal dialogs that a brushless K-Cube view needs: the full settings dialog and the
 * actuator picker. Each dialog is owned by the window found from the control given at
 * construction. Actuator selection has two steps. AutoSelectActuator tries to pick without the
 * user and returns a view model only when a choice is still needed. UserSelectActuator then shows
 * the picker for that view model, or succeeds at once when it is null.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views.Factories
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

        /// <summary>
        /// The position loop page gets the dialog's owner for its tuner. A null dialog result
        /// counts as true.
        /// </summary>
        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, string partNumber, out bool persist)
        {
            var parent = Window.GetWindow(_control);
            var vm = new SettingsViewModel(motorMoveSettings, version, tunerContent, resetStageToDefaultsHandler, partNumber);
            // The owner window is handed to the page view model before the dialog exists, so its
            // tuner can open over the same window.
            vm.ConfigSettingsViewModel.SetParent(parent);
            var dialog = new MotorSettingsView(parent, vm, new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            var showResult = dialog.ShowDialog();
            // This is read after ShowDialog returns, so it reflects what the user chose in the
            // dialog.
            persist = vm.PersistSettings;
            return showResult ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            // Both steps use the same arguments; with autoSelect false, the picker is always
            // shown.
            return UserSelectActuator(AutoSelectActuator(settings, connectedActuator, device, serialNo, autoSelect), Window.GetWindow(_control));
        }

        /// <summary>
        /// Null when the actuator was chosen without the user.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            var viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, connectedActuator);
            // Initialize is called before any attempt to auto-select. With autoSelect false,
            // AutoSelectBasedOn is never called and the view model is returned.
            viewModel.Initialize();
            if (autoSelect && viewModel.AutoSelectBasedOn(connectedActuator))
            {
                return null;
            }
            return viewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // When nothing is left to choose, the result counts as success, the same as a
                // dialog that closes with no result.
                return true;
            }
            return new SelectActuatorSettingsView(parent, selectActuatorViewModel).ShowDialog() ?? true;
        }
    }
}
