/*
 * Opens brushless settings and actuator-selection dialogs, each owned by the window that contains
 * the UserControl given to the constructor. Choosing an actuator takes two steps.
 * AutoSelectActuator builds and initializes a selection view model and returns null if it could
 * pick the actuator itself. SelectActuator then either reports success at once or shows the
 * selection dialog. A dialog that closes with a null result counts as true.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerUI.Models.DeviceSettingsManagerExt;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.ModularRackUI.Views.Factories
{
    class BrushlessSettingsFactory : IBrushlessSettingsFactory
    {
        private readonly UserControl _control;

        public BrushlessSettingsFactory(UserControl control)
        {
            _control = control;
        }

        /// <summary>
        /// A null return means the actuator was chosen automatically. With autoSelect false, the
        /// view model is always returned so the user can choose.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, connectedActuator);
            viewModel.Initialize();
            if (autoSelect && viewModel.AutoSelectBasedOn(connectedActuator))
            {
                return null;
            }
            return viewModel;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel viewModel = AutoSelectActuator(settings, connectedActuator, device, serialNo, autoSelect);
            if (viewModel == null)
            {
                return true;
            }
            // Window.GetWindow finds the window hosting _control, and that window becomes the
            // dialog's owner.
            return UserSelectActuator(viewModel, Window.GetWindow(_control));
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist)
        {
            BrushlessSettingsViewModel viewModel = new BrushlessSettingsViewModel(motorMoveSettings, tunerContent, resetStageToDefaultsHandler);
            var window = new MotorSettingsView(Window.GetWindow(_control), viewModel, new ActuatorSettingsFactoryFactory(), new Benchtop.BrushlessMotorUI.Views.ConfigSettingsView(), new Benchtop.BrushlessMotorUI.Views.ConfigSettingsView());
            // The child config view model is given the window as its parent only after the window
            // has been built around the view model.
            viewModel.ConfigSettingsViewModel.SetParent(window);
            bool retValue = window.ShowDialog() ?? true;
            // PersistSettings is read after the modal dialog closes, so it holds the user's final
            // choice.
            persist = viewModel.PersistSettings;
            return retValue;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            // A null view model means there is nothing to ask, so it counts as a successful
            // selection.
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            SelectActuatorSettingsView window = new SelectActuatorSettingsView(parent, selectActuatorViewModel);
            return window.ShowDialog() ?? true;
        }
    }
}
