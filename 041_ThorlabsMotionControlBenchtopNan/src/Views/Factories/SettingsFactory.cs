using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views.Factories
{
    /// <summary>
    /// Opens the settings and actuator selection dialogs, owned by the window holding the control.
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly UserControl _control;

        public SettingsFactory(UserControl control)
        {
            _control = control;
        }

        /// <summary>
        /// An unset dialog result counts as accepted.
        /// </summary>
        public bool ShowSettings(NanoTrakConfiguration settings, Version version, double? fixedFactor, out bool persist)
        {
            var viewModel = new SettingsViewModel(settings, version, fixedFactor);
            var view = new SettingsView(Window.GetWindow(_control), viewModel, new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
            bool? result = view.ShowDialog();
            persist = viewModel.PersistSettings;
            return result ?? true;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            return UserSelectActuator(AutoSelectActuator(settings, connectedActuator, device, serialNo), Window.GetWindow(_control));
        }

        /// <summary>
        /// Null when the settings were chosen from the connected actuator's name.
        /// </summary>
        public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo)
        {
            var viewModel = new SelectDeviceSettingsViewModel(settings, connectedActuator, device, serialNo);
            return viewModel.AutoSelectBasedOn(connectedActuator) ? null : viewModel;
        }

        public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
        {
            if (selectActuatorViewModel == null)
            {
                return true;
            }
            return new SelectDeviceSettingsView(parent, selectActuatorViewModel).ShowDialog() ?? true;
        }
    }
}
