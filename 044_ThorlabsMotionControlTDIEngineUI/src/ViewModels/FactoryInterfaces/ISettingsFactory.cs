namespace Thorlabs.MotionControl.TDIEngineUI.ViewModels.FactoryInterfaces
{
    using DeviceManagerCLI;
    using GenericMotorUI.Models;
    using GenericMotorUI.ViewModels;
    using System.Windows;
    /// <summary>
    ///     Factory interface for displaying the settings view model.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        ///     Displays the settings.
        /// </summary>
        /// <param name="motorMoveSettings">The motor move settings.</param>
        /// <param name="persist">A value determining whether settings are persisted.</param>
        /// <returns>Dialog result</returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, IPIDTunerContent tunerContent, out bool persist);

        /// <summary>
        /// Returns whether an actuator was selected for the given device and serial number;
        /// autoSelect allows a choice without prompting the user.
        /// </summary>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Returns the selection view model so a caller can finish the choice with
        /// UserSelectActuator.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Shows the selection owned by the given parent window and returns whether the user
        /// confirmed it.
        /// </summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
    }
}
