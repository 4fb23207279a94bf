/*
 * Declares the dialogs the display view model uses to edit strain gauge settings and to choose
 * actuator settings. Selection can happen in one step, or auto-select first and return a view
 * model for a later user choice.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels.FactoryInterfaces
{
    using Thorlabs.MotionControl.DeviceManagerCLI;

    public interface ISettingsFactory
    {
        bool ShowSettings(StrainGaugeConfiguration settings, out bool persist);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
