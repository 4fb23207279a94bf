using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using System.Windows;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Interface for a factory which helps abstract away knowledge of the presence of a settings manager
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// allows the DisplayViewModel to call a method (via the interface) which allows
        /// settings to be shown on request
        /// </summary>
        /// <param name="settings">device configuration</param>
        /// <param name="laserDiodeModel">KCube.Laserdiode model</param>
        /// <param name="persist">device settings require persisting or not</param>
        /// <returns>Whether or not to implement the settings</returns>
        bool ShowSettings(LaserDiodeConfiguration settings, KCubeLaserDiodeModel laserDiodeModel, out bool persist);

        /// <summary>
        /// allows the DisplayViewModel to call a method (via the interface) which allows
        /// a settings file to be set on request 
        /// </summary>
        /// <param name="settings"></param>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// allows the DisplayViewModel to call a method (via the interface) which allows
        /// a default settings file to be used automatically on request 
        /// </summary>
        /// <param name="settings"></param>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Finalise the user's selected device settings
        /// </summary>
        /// <param name="selectActuatorViewModel"></param>
        /// <param name="parent">parent window to parent user dialogs from</param>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
