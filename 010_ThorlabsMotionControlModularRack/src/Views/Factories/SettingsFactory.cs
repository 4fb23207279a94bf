/*
 * Opens stepper and piezo settings dialogs, plus actuator and device-settings selection dialogs,
 * all owned by the window that contains the UserControl passed in. Most SelectActuator overloads
 * follow one pattern: AutoSelectActuator returns null when it could choose automatically,
 * otherwise it returns a view model that UserSelectActuator shows to the user. The overloads
 * differ in how they match. One matches the device name against device settings. One uses a
 * settings name stored in the user ini file for the serial number. One matches the device name
 * among compatible actuators only. A dialog that closes with a null result counts as true.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Views;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Views;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerUI.Models.DeviceSettingsManagerExt;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.ModularRackUI.Views.Factories
{
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, bool usesJoystick, bool usePIDEncoding)
        {
            // The hardware version and the joystick and PID-encoding flags are passed straight
            // through to the stepper settings view model.
            Benchtop.StepperMotorUI.ViewModels.SettingsViewModel viewModel = new Benchtop.StepperMotorUI.ViewModels.SettingsViewModel(motorMoveSettings, hardwareVersion, usesJoystick, usePIDEncoding);
            var window = new MotorSettingsView(Window.GetWindow(_control), viewModel, new ActuatorSettingsFactoryFactory(), new Benchtop.StepperMotorUI.Views.ConfigSettingsView(), new Benchtop.StepperMotorUI.Views.ConfigSettingsView());
            return window.ShowDialog() ?? true;
        }

        public bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options)
        {
            Benchtop.PiezoUI.ViewModels.SettingsViewModel viewModel = new Benchtop.PiezoUI.ViewModels.SettingsViewModel(settings, options);
            // Piezo settings use the device manager's SettingsView and
            // DeviceSettingsFactoryFactory instead of the MotorSettingsView used for motors.
            var window = new DeviceManagerUI.Views.SettingsView(Window.GetWindow(_control), viewModel, new DeviceSettingsFactoryFactory(), new Benchtop.PiezoUI.Views.ConfigSettingsView(), new Benchtop.PiezoUI.Views.ConfigSettingsView());
            return window.ShowDialog() ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            SelectDeviceSettingsViewModel viewModel = AutoSelectActuator(settings, deviceName, device, serialNo);
            if (viewModel == null)
            {
                return true;
            }
            return UserSelectActuator(viewModel, Window.GetWindow(_control));
        }

        public bool SelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel viewModel = AutoSelectActuator(settings, confirm, device, serialNo, autoSelect);
            if (viewModel == null)
            {
                return true;
            }
            return UserSelectActuator(viewModel, Window.GetWindow(_control));
        }

        /// <summary>
        /// This overload builds its own view model instead of calling AutoSelectActuator. It limits
        /// the list to compatible actuators and passes no connected actuator.
        /// </summary>
        public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, null)
            {
                FilterOptions = CustomFilterOptions.CompatibleOnly,
            };
            viewModel.Initialize();
            // With autoSelect false, or when nothing matches deviceName, the selection dialog is
            // always shown.
            if (autoSelect && viewModel.AutoSelectBasedOn(deviceName))
            {
                return true;
            }
            return UserSelectActuator(viewModel, Window.GetWindow(_control));
        }

        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
        {
            SelectDeviceSettingsViewModel viewModel = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
            if (viewModel.AutoSelectBasedOn(deviceName))
            {
                return null;
            }
            return viewModel;
        }

        /// <summary>
        /// When confirm is true, a successful automatic match still returns the view model with the
        /// match preselected, so the user confirms it in the dialog.
        /// </summary>
        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, bool autoSelect)
        {
            SelectDeviceActuatorViewModel viewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, null)
            {
                FilterOptions = CustomFilterOptions.CompatibleOnly,
            };
            viewModel.Initialize();
            // A stored name is looked up only while the configuration still carries the
            // current-settings name, meaning no actuator has been assigned yet.
            if (settings.DeviceSettingsName == DeviceSettingsManager.Instance.CurrentSettingsName())
            {
                // The device reference is derived from the serial number and used as the key into
                // the user ini file. A null result skips automatic selection.
                string deviceSettingsName = IniFileConveter.ReadUserIniFile(IniFileConveter.DeviceReferenceFromAPTString(serialNo));
                if (deviceSettingsName != null)
                {
                    // Example: with autoSelect true, the stored name found and confirm false, the
                    // method returns null and SelectActuator returns true without showing a
                    // dialog. With confirm true, the same case shows the dialog.
                    if (autoSelect && viewModel.AutoSelectExactName(deviceSettingsName))
                    {
                        if (!confirm)
                        {
                            return null;
                        }
                    }
                }
            }
            return viewModel;
        }

        /// <summary>
        /// Overload for actuator selection; a null view model counts as already selected.
        /// </summary>
        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            SelectActuatorSettingsView window = new SelectActuatorSettingsView(parent, selectActuatorViewModel);
            return window.ShowDialog() ?? true;
        }

        /// <summary>
        /// Overload for device-settings selection, showing SelectDeviceSettingsView instead of the
        /// actuator view.
        /// </summary>
        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectSettingsViewModel, Window parent)
        {
            if (selectSettingsViewModel == null)
            {
                return true;
            }
            SelectDeviceSettingsView window = new SelectDeviceSettingsView(parent, selectSettingsViewModel);
            return window.ShowDialog() ?? true;
        }
    }
}
