using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.DCServoUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Implemented outside this view model to open settings and actuator selection dialogs; every
    /// member may block on user input.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary> Shows the settings. </summary>
        /// <param name="motorMoveSettings"> The device configuration.</param>
        /// <param name="version"> Device firmware version. </param>
        /// <param name="resetStageToDefaultsHandler"> The handler to set default values of settings from the stage file. </param>
        /// <param name="connectedActuator"></param>
        /// <param name="baseSettingsID"></param>
        /// <param name="persist"> Whether to persist the settings to the device</param>
        /// <returns></returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version,
            IResetStageToDefaultsHandler resetStageToDefaultsHandler, int connectedActuator, string baseSettingsID, out bool persist);

        /// <summary> Selects the actuator . </summary>
        /// <param name="settings">        The settings. </param>
        /// <param name="connectedActuator"></param>
        /// <param name="defaultStage">    The default stage. </param>
        /// <param name="device">          The device. </param>
        /// <param name="serialNo">        The serial no. </param>
        /// <param name="autoSelect"></param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Returns null when the actuator can be chosen without the user; otherwise returns the
        /// view model to pass to UserSelectActuator.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultName, string device, string serialNo, bool autoSelect);

        /// <summary> User Selects the actuator . </summary>
        /// <param name="selectActuatorViewModel"> The settings. </param>
        /// <param name="parent"> .</param>
        /// <returns> </returns>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
