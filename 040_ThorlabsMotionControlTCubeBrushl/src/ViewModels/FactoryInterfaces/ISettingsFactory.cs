using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Creates the settings and actuator selection dialogs for the brushless motor UI.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="motorMoveSettings">The motor move settings.</param>
        /// <param name="tunerContent">The tuner content.</param>
        /// <param name="resetStageToDefaultsHandler">The reset stage to defaults handler.</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        /// <returns>True if settings changed.</returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist);

        /// <summary>
        /// Selects the actuator for the given device and serial number.
        /// </summary>
        /// <param name="settings">The device configuration.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="autoSelect">if set to <c>true</c> [auto select].</param>
        /// <returns>True if a new actuator was selected</returns>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Builds the actuator selection view model without showing it; pair with
        /// UserSelectActuator to let the user confirm the choice.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Shows the selection dialog owned by the parent window; returns true when the user
        /// accepts a selection.
        /// </summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
