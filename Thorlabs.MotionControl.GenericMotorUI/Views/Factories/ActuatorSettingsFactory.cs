/*
 * Adapts the device manager's settings chooser to actuators and provides the factory that creates
 * it for a window. Both ShowDeviceSettings overloads hand over to the base overload, which takes
 * the settings name, actuator name, a base settings ID, serial number, actuator type, load option
 * and creation factory, and return its result.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.GenericMotorUI.Views.Factories
{
    /// <summary>
    /// The device settings chooser of the device manager, opened with the settings the device
    /// itself names (embedded) as the base when it has some.
    /// </summary>
    public class ActuatorSettingsFactory : DeviceManagerUI.Views.Factories.DeviceSettingsFactory
    {
        /// <summary>
        /// The window is handed to the base chooser.
        /// </summary>
        public ActuatorSettingsFactory(Window window) : base(window)
        {
        }

        public string ShowDeviceSettings(string deviceSettingsName, string originalActuatorName, int connectedActuator, string embeddedSettingsName, string serialNo, uint actuatorType,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceSettingsFactory createSettingsFactory)
        {
            // embeddedSettingsName is passed as the base settings ID.
            return ShowDeviceSettings(deviceSettingsName, originalActuatorName, embeddedSettingsName, serialNo, actuatorType, settingsLoadOption, createSettingsFactory);
        }

        public string ShowDeviceSettings(string deviceSettingsName, string originalActuatorName, string baseSettingsID, string serialNo, uint actuatorType, int hardwareVersion,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceSettingsFactory createSettingsFactory)
        {
            return ShowDeviceSettings(deviceSettingsName, originalActuatorName, baseSettingsID, serialNo, actuatorType, settingsLoadOption, createSettingsFactory);
        }
    }

    public class ActuatorSettingsFactoryFactory : IDeviceSettingsFactoryFactory
    {
        /// <summary>
        /// Each call creates a new chooser bound to the given window.
        /// </summary>
        public IDeviceSettingsFactory CreateFactory(Window view)
        {
            return new ActuatorSettingsFactory(view);
        }
    }
}
