/*
 * Declares the dialogs and actuator-selection operations that the display view models call. Three
 * device-specific settings dialogs return a bool along with an out persist flag. Actuator
 * selection takes either an actuator name with a hardware version, or a numeric actuator with a
 * default stage.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory 
    {
        bool ShowMLJSettings(IMotorMoveSettings motorMoveSettings, int connectedActuator, string baseSettingsID, out bool persist);
        bool ShowISCSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, 
            bool usesPotSettings, bool ignoresHomeVelocity, out bool persist);
        bool ShowCageRotatorSettings(IMotorMoveSettings motorMoveSettings, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device,
            string serialNo, int hardwareVersion, bool autoSelect);
        bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device,
            string serialNo, bool autoSelect);

        /// <summary>
        /// Returns a view model for a later UserSelectActuator call. DisplayViewModel treats a null
        /// return as meaning no user choice is needed.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device,
            string serialNo, int hardwareVersion, bool autoSelect);
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device,
            string serialNo, bool autoSelect);

        /// <summary>
        /// DisplayViewModel updates the configuration and applies settings only when this returns
        /// true.
        /// </summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
