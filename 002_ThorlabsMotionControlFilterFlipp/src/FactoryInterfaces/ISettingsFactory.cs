/*
 * Abstraction over the settings dialogs that DisplayViewModel uses to edit flipper settings and to
 * choose stored actuator settings, either at once or through a view model for a later prompt.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(FilterFlipperConfiguration settings, out bool persist);
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        /// <summary>
        /// DisplayViewModel takes a null result to mean that no user prompt is needed.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
