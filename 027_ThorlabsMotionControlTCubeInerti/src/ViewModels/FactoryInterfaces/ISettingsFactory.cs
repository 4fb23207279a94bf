/*
 * Declares the dialog operations the inertial motor view models use to show configuration settings
 * and to pick an actuator, either automatically through a selection view model or by asking the
 * user.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {   
        /// <summary>
        /// Returns through persist whether the chosen settings should be stored, along with the
        /// dialog result.
        /// </summary>
        bool ShowSettings(InertialMotorConfiguration settings, out bool persist);
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
        
    }
}
