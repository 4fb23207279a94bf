using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Abstracts the settings and actuator dialogs so view models can open them through this
    /// interface.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// Shows the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="version">The version.</param>
        /// <param name="fixedFactor">If not null, this is the fixed epicCorrectionFactor for the device, which means the parameter should be disabled</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        bool ShowSettings(NanoTrakConfiguration settings, Version version, double? fixedFactor, out bool persist);
        
        /// <summary>
        /// Selects the actuator.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedActuator">The connected actuator.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Splits the work of SelectActuator into two steps: this returns a selection view model
        /// built from the connected actuator, device name and serial number, which can then be
        /// passed to UserSelectActuator.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// Shows the selection dialog owned by parent for a view model from AutoSelectActuator; the
        /// returned flag reports the user's choice.
        /// </summary>
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
