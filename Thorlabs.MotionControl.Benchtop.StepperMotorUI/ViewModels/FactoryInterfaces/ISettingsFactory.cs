using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Opens the settings and actuator selection views for a channel's display view model.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>Shows the settings; true when they are to be applied, persist when they are to be stored on the device.</summary>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, out bool persist);

        /// <summary>Selects an actuator, asking the user unless one is chosen automatically; true when one is chosen.</summary>
        bool SelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect);

        /// <summary>The view model for the user's choice, or null when the actuator was chosen automatically.</summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect);

        /// <summary>Shows the choice from AutoSelectActuator as a child of parent; true when an actuator was chosen.</summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
    }
}
