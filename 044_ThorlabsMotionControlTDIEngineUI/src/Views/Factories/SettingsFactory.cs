/*
 * Opens modal settings and actuator-selection dialogs, each owned by the window that contains the
 * control given at construction. ShowSettings wraps the move settings and PID tuner content in a
 * SettingsViewModel, shows a MotorSettingsView, and reports back both the dialog result and
 * whether to persist. SelectActuator first tries automatic selection and opens a dialog only when
 * that is off or fails. A null dialog result counts as true everywhere.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.TDIEngineUI.Views.Factories
{
    public class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// The owner window is looked up from this control on each call, not stored.
        /// </summary>
        private readonly UserControl _control;
        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, IPIDTunerContent tunerContent, out bool persist)
        {
            // create view model
            var settingsViewModel = new SettingsViewModel(motorMoveSettings, tunerContent);
            // create view and pass view model
            var settingsView = new MotorSettingsView(Window.GetWindow(_control), settingsViewModel,
                new ActuatorSettingsFactoryFactory(),
                new ConfigSettingsView(), new ConfigSettingsView());
            // The config settings view model is linked to the dialog before ShowDialog, while the
            // dialog is still unshown.
            settingsViewModel.ConfigSettingsViewModel.SetParent(settingsView);
            //show dialogue
            var result = settingsView.ShowDialog() ?? true;
            //the view model in the dialogue will know if the user wishes to persist
            persist = settingsViewModel.PersistSettings;
            // persist is read after the dialog closes, so it reflects the choice made inside it. A
            // cancelled dialog (false) still sets persist.
            return result;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, bool autoSelect)
        {
            var selectActuatorViewModel = AutoSelectActuator(settings, deviceName, device, serialNo, autoSelect);
            if (selectActuatorViewModel == null)
            {
                // true here means auto-selection already chose an actuator, so no dialog appears.
                return true;
            }

            return UserSelectActuator(selectActuatorViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, bool autoSelect)
        {
            var selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, deviceName);

            selectActuatorViewModel.Initialize();

            // Because of the short-circuit, AutoSelectBasedOn is only evaluated when autoSelect is
            // true.
            if (autoSelect && selectActuatorViewModel.AutoSelectBasedOn(deviceName))
            {
                // Null signals that auto-selection succeeded. SelectActuator and
                // UserSelectActuator both treat null as done.
                return null;
            }

            return selectActuatorViewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                return true;
            }

            var selectActuatorView = new SelectActuatorSettingsView(parent, selectActuatorViewModel);

            // As in ShowSettings, a null dialog result is reported as true.
            return selectActuatorView.ShowDialog() ?? true;
        }

    }
}
