/*
 * Supplies the dialogs that the generic motor settings view models ask for, each owned by the
 * window hosting the control given at construction. ShowSettings opens the motor settings dialog
 * over a new SettingsViewModel and reports through persist whether the settings should be kept.
 * SelectActuator runs two steps in order. First, AutoSelectActuator builds and initializes a
 * selection view model and returns null when automatic selection succeeds. Second,
 * UserSelectActuator shows the selection dialog only when it receives a non-null view model. Both
 * dialog paths treat a null ShowDialog result as true.
 */
namespace Thorlabs.MotionControl.TCube.DCServoUI.Views.Factories
{
    using System.Windows.Controls;

    using DeviceManagerCLI;
    using DeviceManagerUI;
    using GenericMotorUI.Views;
    using GenericMotorUI.Views.Factories;
    using TCube.DCServoUI.ViewModels.FactoryInterfaces;
    using GenericMotorUI.ViewModels;
    using System.Windows;

    /// <summary>
    /// SettingsFactory - creates views required for SettingsViewModels in the Thorlabs.MotionControl.GenericMotor.UI library.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        #region ISettingsFactory Members

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings,
                                 int connectedActuator,
                                 out bool persist)

        {
            var vm = new ViewModels.SettingsViewModel(motorMoveSettings, connectedActuator);
            // The owner is looked up from the control at call time; Window.GetWindow returns null
            // if the control is not yet inside a window.
            var dialog = new MotorSettingsView(Window.GetWindow(_control),
                                                   vm,
                                                   new ActuatorSettingsFactoryFactory(),
                                                    new ConfigSettingsView(),
                                                    new ConfigSettingsView());

            var showResult = dialog.ShowDialog();
            // PersistSettings is read only after the modal dialog has closed, so it holds the
            // value the dialog left on the view model.
            persist = vm.PersistSettings;
            // ShowDialog returns bool?, and a null result counts as accepted, giving true.
            return showResult ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings,
                                   int connectedActuator,
                                   string defaultName,
                                   string device,
                                   string serialNo,
                                   bool autoSelect)
        {
            var selectActuatorViewModel = AutoSelectActuator(settings,
                                                             connectedActuator,
                                                             defaultName,
                                                             device,
                                                             serialNo,
                                                             autoSelect);

            return UserSelectActuator(selectActuatorViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings,
                                                 int connectedActuator,
                                                 string defaultName,
                                                 string device,
                                                 string serialNo,
                                                 bool autoSelect)
        {
            var selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings,
                                                                   device,
                                                                   serialNo,
                                                                   defaultName,
                                                                   DisplayTypeEnum.Full);
            // Initialize receives the connected actuator ID before any automatic match is tried.
            selectActuatorViewModel.Initialize(connectedActuator);

            // With autoSelect false, the view model is always returned and the dialog will be
            // shown. With autoSelect true, a successful match on defaultName returns null, so no
            // dialog appears.
            if (autoSelect && selectActuatorViewModel.AutoSelectBasedOn(defaultName))
            {
                return null;
            }

            return selectActuatorViewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel,
                                        Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                // A null view model means the actuator was already chosen automatically, so the
                // call reports success without showing anything.
                return true;
            }

            var dialog = new SelectActuatorSettingsView(parent,
                                                        selectActuatorViewModel);

            var showResult = dialog.ShowDialog();
            return showResult ?? true;
        }



        #endregion

        private readonly UserControl _control;
    }
}
