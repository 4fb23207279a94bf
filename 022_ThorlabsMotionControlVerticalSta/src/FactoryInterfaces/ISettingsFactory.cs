using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using System.Windows;

namespace Thorlabs.MotionControl.VerticalStageUI.ViewModels.FactoryInterfaces
{
    #region ISelectSettingsFactory

    /// <summary>
    /// Dialogs for changing motor settings and choosing the fitted actuator of a stage.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>   Shows the settings dialog. </summary>
        ///
        /// <param name="motorMoveSettings">        The motor move settings. </param>
        /// <param name="version">                  The version. </param>
        /// <param name="resetStageToDefaultsHandler">  Reset motor handler is for setting defaults. </param>
        /// <param name="baseSettingsID">           The base settings identifier. </param>
        /// <param name="persist">                  [out] The persist. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, 
            IResetStageToDefaultsHandler resetStageToDefaultsHandler, string baseSettingsID, out bool persist);

        /// <summary>   Attempts to set actuator. with prompt if undefined</summary>
        ///
        /// <param name="settings">         The settings. </param>
        /// <param name="connectedActuator">    The connected actuator. </param>
        /// <param name="device">           the name of the device. </param>
        /// <param name="serialNo">         the serial number of the device. </param>
        /// <param name="autoSelect">       true to automatically select the actuator if only one. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>   Attempts to set actuator. to the one defined if available or select automatically if one is 
        ///             present</summary>
        ///
        /// <param name="settings">         The settings. </param>
        /// <param name="deviceName">       Name of the device. </param>
        /// <param name="device">           the name of the device. </param>
        /// <param name="serialNo">         the serial number of the device. </param>
        /// <param name="autoSelect">       true to automatically select the actuator if only one. </param>
        ///
        /// <returns>   Null if the actuator was selected, otherwise the view model for a user selection. </returns>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, bool autoSelect);

        /// <summary>   Attempts to set actuator. with prompt using view model from AutoSelectActuator method</summary>
        ///
        /// <param name="selectActuatorViewModel">  Select an actuator handler. </param>
        /// <param name="parent">                   Parent window to show this dialog as a child. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
    }

    #endregion
}
