/*
 * Opens modal dialogs owned by the window that hosts the control given at construction. The three
 * settings methods follow one pattern: build a view model, wrap it in a MotorSettingsView, show it
 * modally, then report the dialog result and copy the view model's PersistSettings into persist.
 * Actuator selection first builds a selection view model and, when allowed, tries an automatic
 * choice. It falls back to a user dialog only when that fails.
 */
namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views.Factories
{
    using System.Windows;
    using System.Windows.Controls;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.Views;
    using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
    using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels;
    using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels.FactoryInterfaces;

    public class SettingsFactory : ISettingsFactory
    {
        #region Fields

        /// <summary>
        /// Used only to find the owning window through Window.GetWindow each time a dialog opens.
        /// </summary>
        private readonly UserControl _control;

        #endregion // Fields

        #region  Constructor

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        #endregion //  Constructor

        public bool ShowMLJSettings(IMotorMoveSettings motorMoveSettings, int connectedActuator, string baseSettingsID, out bool persist)
        {
            MLJSettingsViewModel settingsVM = new MLJSettingsViewModel(motorMoveSettings, connectedActuator, baseSettingsID);
            MotorSettingsView settingsView = new MotorSettingsView(
                Window.GetWindow(_control),
                settingsVM,
                new ActuatorSettingsFactoryFactory(),
                new ConfigSettingsView(),
                new ConfigSettingsView());

            // ShowDialog returns a nullable bool, and a null result counts as true. persist is
            // read from the view model after the dialog closes, whatever the result.
            bool result = settingsView.ShowDialog() ?? true;
            persist = settingsVM.PersistSettings;
            return result;
        }

        public bool ShowISCSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, bool usesPotSettings, bool ignoresHomeVelocity, out bool persist)
        {
            ISCSettingsViewModel settingsVM = new ISCSettingsViewModel(motorMoveSettings, hardwareVersion, ignoresHomeVelocity, usesPotSettings);
            MotorSettingsView settingsView = new MotorSettingsView(
                Window.GetWindow(_control),
                settingsVM,
                new ActuatorSettingsFactoryFactory(),
                new ConfigSettingsView(),
                new ConfigSettingsView());

            bool result = settingsView.ShowDialog() ?? true;
            persist = settingsVM.PersistSettings;
            return result;
        }

        public bool ShowCageRotatorSettings(IMotorMoveSettings motorMoveSettings, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist)
        {
            CageRotatorSettingsViewModel settingsVM = new CageRotatorSettingsViewModel(motorMoveSettings, resetStageToDefaultsHandler);
            MotorSettingsView settingsView = new MotorSettingsView(
                Window.GetWindow(_control),
                settingsVM,
                new ActuatorSettingsFactoryFactory(),
                new ConfigSettingsView(),
                new ConfigSettingsView());

            bool result = settingsView.ShowDialog() ?? true;
            persist = settingsVM.PersistSettings;
            return result;
        }

        /// <summary>
        /// Returns true without any dialog when automatic selection succeeds. Otherwise it returns
        /// the result of the user selection dialog.
        /// </summary>
        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, int hardwareVersion, bool autoSelect)
        {
            SelectDeviceActuatorViewModel selectActuatorViewModel = AutoSelectActuator(settings, deviceName, device, serialNo, hardwareVersion, autoSelect);
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            return UserSelectActuator(selectActuatorViewModel, Window.GetWindow(_control));
        }

        /// <summary>
        /// This overload sets up the selection from a connected actuator value instead of a
        /// hardware version.
        /// </summary>
        public bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultName, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel selectActuatorViewModel = AutoSelectActuator(settings, connectedActuator, defaultName, device, serialNo, autoSelect);
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            return UserSelectActuator(selectActuatorViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, int hardwareVersion, bool autoSelect)
        {
            // UsesActuators and HardwareVersion are set in the initializer, so they are in place
            // before Initialize runs.
            SelectDeviceActuatorViewModel selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, deviceName, 0)
            {
                UsesActuators = false,
                HardwareVersion = hardwareVersion,

            };
            // The cast picks the string overload of Initialize. The other AutoSelectActuator uses
            // the int overload with the connected actuator.
            selectActuatorViewModel.Initialize((string)null);
            // A null return means a choice was made automatically. When autoSelect is false, the
            // view model is always returned for the user to choose.
            if(autoSelect && selectActuatorViewModel.AutoSelectBasedOn(deviceName))
            {
                return null;
            }
            return selectActuatorViewModel;
        }

        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultName, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, defaultName, 0);
            selectActuatorViewModel.Initialize(connectedActuator);
            if (autoSelect && selectActuatorViewModel.AutoSelectBasedOn(defaultName))
            {
                return null;
            }
            return selectActuatorViewModel;
        }

        /// <summary>
        /// A null view model returns true with no dialog, so AutoSelectActuator results can be
        /// passed straight in.
        /// </summary>
        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            SelectActuatorSettingsView settingsView = new SelectActuatorSettingsView(parent, selectActuatorViewModel);
            // As with the settings dialogs, a null dialog result counts as true.
            return settingsView.ShowDialog() ?? true;
        }
    }
}
