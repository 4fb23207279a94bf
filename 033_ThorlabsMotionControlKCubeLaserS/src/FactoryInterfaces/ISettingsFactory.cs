using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;

namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.FactoryInterfaces
{
    //allows access to the device settings region
    //custom implementing class in device UI
    public interface ISettingsFactory
    {
        //shows settings dialogue
        bool ShowSettings(LaserSourceConfiguration settings, out bool persist);
        //was used for auto drive calls before but now should be obsolete
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        //used to show SelectDeviceSettingsView.xaml
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        /// <summary>
        /// Shows the selection view from AutoSelectActuator owned by parent; returns true when the
        /// user accepts a selection.
        /// </summary>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
