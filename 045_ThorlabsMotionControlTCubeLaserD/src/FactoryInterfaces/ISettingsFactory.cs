/*
 * Defines the dialog services the laser diode view model uses to edit settings and choose an
 * actuator configuration; each bool result tells the caller whether to apply the chosen settings.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(LaserDiodeConfiguration settings, TCubeLaserDiodeModel laserDiodeModel, out bool persist);
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        /// <summary>
        /// The view model treats a null result as resolved without a dialog.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent); 
    }
}
