/*
 * Declares the dialogs the DC servo display needs for editing settings and choosing an actuator.
 * SelectActuator does both steps at once, while AutoSelectActuator and UserSelectActuator split
 * them so the user step can run later against a parent window.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.DCServoUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, int connectedActuator, out bool persist);

        bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect);

        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect);

        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
