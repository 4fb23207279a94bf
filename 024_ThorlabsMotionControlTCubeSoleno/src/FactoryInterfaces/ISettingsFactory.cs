using System;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels.FactoryInterfaces
{
    // This Factory is used to execute dialogs from within the view model.    
    // A platform and driver dependent factory is assigned to
    // DisplayViewModel.SettingsFactory. This factory
    // is then utilized by the ShowSettings command
    public interface ISettingsFactory
    {        
        bool ShowSettings(SolenoidConfiguration settings, out bool persist);
        bool SelectActuator(DeviceConfiguration settings, String connectedActuator, String device, String serialNo);
        /// <summary>
        /// Returns null when no user choice is needed; otherwise the view model is passed to
        /// UserSelectActuator.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, String connectedActuator, String device, String serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
