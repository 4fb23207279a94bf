using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using System.Windows;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels.FactoryInterfaces
{
    /// <summary>A settings factory interface.</summary>
    public interface ISettingsFactory
    {
        /// <summary>Shows the settings.</summary>
        /// <param name="motorMoveSettings">        The motor move settings.</param>
        /// <param name="hardwareVersion">          Version of the hardware.</param>
        /// <param name="persist">          [out] The persist.</param>
        /// <returns>True if persist.</returns>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, int hardwareVersion, out bool persist);

        /// <summary>Select actuators.</summary>
        /// <param name="settings">       The settings.</param>
        /// <param name="confirm">        true to confirm.</param>
        /// <param name="device">         The device.</param>
        /// <param name="serialNo">       The serial no.</param>
        /// <param name="hardwareVersion">Version of the hardware.</param>
        /// <param name="autoSelect"> True if this SelectActuators should only be satisfied
        ///                           automatically.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        bool SelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect);

        /// <summary>Select actuators.</summary>
        /// <param name="settings">       The settings.</param>
        /// <param name="deviceName">     The device.</param>
        /// <param name="device">         The device.</param>
        /// <param name="serialNo">       The serial no.</param>
        /// <param name="hardwareVersion">Version of the hardware.</param>
        /// <param name="autoSelect"> True if this SelectActuators should only be satisfied
        ///                           automatically.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo, int hardwareVersion, bool autoSelect);

        /// <summary>Select actuators.</summary>
        /// <param name="settings">       The settings.</param>
        /// <param name="confirm">        true to confirm.</param>
        /// <param name="device">         The device.</param>
        /// <param name="serialNo">       The serial no.</param>
        /// <param name="hardwareVersion">Version of the hardware.</param>
        /// <param name="autoSelect"> True if this SelectActuators should not return a view model but
        ///                           instead apply a suitable set of settings automatically.</param>
        /// <returns>The view model for user selection, or null if settings were selected automatically.</returns>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, bool confirm, string device, string serialNo, int hardwareVersion, bool autoSelect);

        /// <summary>
        /// Shows the selection view from AutoSelectActuator as a child of parent and returns true
        /// only if an actuator was chosen, in which case the caller applies the settings.
        /// </summary>
        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
    }
}
