/*
 * Presents device settings for an actuator, identified by settings name, actuator name, base
 * settings ID, serial number and load option, and returns a string.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces
{
    public interface IDeviceSettingsFactory
    {
        string ShowDeviceSettings(string deviceSettingsName, string originalActuatorName, string baseSettingsID, string serialNo, uint actuatorType, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceSettingsFactory createSettingsFactory);
    }
}
