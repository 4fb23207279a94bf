using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Interface used for requesting settings from the user.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Shows the settings.
        /// Sets the following:
        /// StepCommandSettings
        /// JogCommandSettings
        /// Velocity
        /// Acceleration
        /// </summary>
        /// <param name="motorMoveSettings">The motor settings.</param>
        /// <param name="hardwareVersion">The hardware version.</param>
        /// <param name="usesJoystick">if set to <c>true</c> [uses joystick].</param>
        /// <param name="usePIDEncoding">if set to <c>true</c> [use pid encoding], expecting a float parameter instead of long</param>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, bool usesJoystick, bool usePIDEncoding = false);

        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="settings">The piezo device settings.</param>
        /// <param name="options">The piezo settings options.</param>
        bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options);

        /// <summary>
        /// Selects the actuator.
        /// Sets PhysicalUnitRange of ActuatorDetails
        /// </summary>
        /// <param name="settings">The ExtendedDeviceParameter.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="device">The device ID.</param>
        /// <param name="serialNo">The serial no of the device</param>
        /// <returns><c>true</c> if selection is possited with <c>false</c> otherwise. This happens e.g. if the uses hides the dialog.</returns>
        bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo);


        /// <summary>
        /// selects the brushless actuator.
        /// </summary>
        /// <param name="settings">ExtendedDeviceParameter</param>
        /// <param name="confirm">If <c>true</c> then user must confirm selection of actuators (including auto-selection mode), if <c>false</c> then only prompt user when the actuator name in the hardware is unrecognised</param>
        /// <param name="device">device ID.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="autoSelect">if set to <c>true</c> [auto select].</param>
        bool SelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, bool autoSelect = true);

        /// <summary>
        /// Overload taking the actuator name reported as connected, instead of a confirm flag.
        /// </summary>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);
        /// <summary>
        /// Overloads differ by return type; this one gives a device settings view model and matches
        /// the UserSelectActuator overload that takes SelectDeviceSettingsViewModel.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo);
        /// <summary>
        /// Returns the actuator view model built with the confirm and autoSelect rules, without
        /// showing a dialog, so the caller can decide whether to prompt.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, bool autoSelect = true);
        
        /// <summary>
        /// Shows the selection dialog owned by parent for a view model from AutoSelectActuator;
        /// returns whether the user confirmed.
        /// </summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);

        /// <summary>
        /// Same as above for the settings view model produced by the deviceName overload of
        /// AutoSelectActuator.
        /// </summary>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
