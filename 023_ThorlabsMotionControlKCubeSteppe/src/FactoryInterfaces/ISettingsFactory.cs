using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Interface that defines the minimal API the view model requires from the settings factory
    /// </summary>
    public interface ISettingsFactory
    {
        #region Methods

        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="motorMoveSettings">The current settings.</param>
        /// <param name="version"></param>
        /// <param name="hardwareVersion">The hardware version of the device used to identify KST101 and KST201 variants</param>
        /// <param name="connectedActuator">Actuator ID of the <see cref="Thorlabs.MotionControl.KCube.StepperMotorCLI.KCubeStepperMotor"/> for which the settings are to be applied</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        /// <returns>True if accepted, false if cancelled</returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, int hardwareVersion, int connectedActuator, out bool persist);

        /// <summary>
        /// Selects the actuator.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="defaultStage">The default stage.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="autoSelect">if set to <c>true</c> [automatic select].</param>
        /// <returns></returns>
        bool SelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Automatics the select actuator.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="defaultStage">The default stage.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="autoSelect">if set to <c>true</c> [automatic select].</param>
        /// <returns></returns>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, int connectedActuator, string defaultStage, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Users the select actuator.
        /// </summary>
        /// <param name="selectActuatorViewModel">The select actuator view model.</param>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
        #endregion
    }
}
