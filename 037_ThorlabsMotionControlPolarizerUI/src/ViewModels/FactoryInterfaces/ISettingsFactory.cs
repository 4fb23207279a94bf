/*
 * Declares the calls for showing polarizer settings for a given paddle count and maximum travel,
 * and for choosing an actuator for a device configuration either automatically or through a user
 * dialog.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        /// <summary>
        /// Any implementation must assign persist before returning, as with every out parameter.
        /// </summary>
        bool ShowSettings(PolarizerConfiguration settings, short paddleCount, decimal maxTravel, out bool persist);
        bool SelectActuator(DeviceConfiguration settings,string connectedActuator, string device, string serialNo);
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Takes the view model AutoSelectActuator returns, together with a parent window.
        /// </summary>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
