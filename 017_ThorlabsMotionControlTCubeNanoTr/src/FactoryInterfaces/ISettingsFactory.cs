using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using System.Windows;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Abstracts the settings and actuator-selection dialogs so view models can show them without
    /// creating windows directly. AutoSelectActuator returns a SelectDeviceSettingsViewModel that
    /// can then be passed to UserSelectActuator when the user must choose, keeping the automatic
    /// and interactive steps separate. ShowSettings reports through persist whether the user asked
    /// for the confirmed settings to be saved, separately from its bool result.
    /// </summary>
    public interface ISettingsFactory
    {

        #region Methods

        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="version">The version.</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        bool ShowSettings(NanoTrakConfiguration settings, Version version, out bool persist);

        /// <summary>
        /// Selects the actuator.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Automatics the select actuator.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Users the select actuator.
        /// </summary>
        /// <param name="selectActuatorViewModel">The select actuator view model.</param>
        /// <param name="parent">The parent.</param>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);

        #endregion Methods

    }
}
