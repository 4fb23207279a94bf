/*
 * Builds the K-Cube DC servo's settings dialog and actuator chooser and shows them modally over
 * the window that holds the control given at construction. ShowSettings wraps a SettingsViewModel
 * in a MotorSettingsView and reports whether the user asked to persist. Actuator selection runs in
 * two steps: AutoSelectActuator tries to pick without the user and returns null when it succeeds,
 * and UserSelectActuator shows the chooser only for a non-null view model. SelectActuator chains
 * the two.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.DCServoUI.Views.Factories
{
    /// <summary>
    /// Opens the settings and actuator dialogs, owned by the window holding the control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Kept only to find the owning window, which is looked up at each dialog call rather than
        /// at construction.
        /// </summary>
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        /// <summary>
        /// The firmware version decides the triggering page. A null dialog result counts as true.
        /// </summary>
        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, IResetStageToDefaultsHandler resetStageToDefaultsHandler, int connectedActuator, string baseSettingsID, out bool persist)
        {
            var vm = new SettingsViewModel(motorMoveSettings, version, resetStageToDefaultsHandler, connectedActuator, baseSettingsID);
            // Two separate ConfigSettingsView instances go to the dialog, whose owner is the
            // control's window as found by Window.GetWindow.
            var dialog = new MotorSettingsView(Window.GetWindow(_control), vm, new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            var showResult = dialog.ShowDialog();
            // Read from the view model after the dialog has closed, so it holds the choice the
            // user left in place.
            persist = vm.PersistSettings;
            return showResult ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect)
        {
            return UserSelectActuator(AutoSelectActuator(settings, connectedActuator, defaultStage, device, serialNo, autoSelect), Window.GetWindow(_control));
        }

        /// <summary>
        /// Null when the actuator was chosen without the user.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultName, string device, string serialNo, bool autoSelect)
        {
            var viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, defaultName);
            // The connected stage ID narrows the choices before the auto-select attempt.
            viewModel.Initialize(connectedActuator);
            // With autoSelect false the view model is returned and the user is asked; with it
            // true, a match on defaultName ends the selection here.
            if (autoSelect && viewModel.AutoSelectBasedOn(defaultName))
            {
                return null;
            }
            return viewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // A null view model means auto-selection already chose, so true is reported and no
                // dialog is shown.
                return true;
            }
            // A chooser closed with a null result counts as confirmed.
            return new SelectActuatorSettingsView(parent, selectActuatorViewModel).ShowDialog() ?? true;
        }
    }
}
