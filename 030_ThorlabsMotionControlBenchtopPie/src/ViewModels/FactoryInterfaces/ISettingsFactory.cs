/*
 * Declares a settings factory for a piezo channel: showing a piezo configuration with its options,
 * and choosing an actuator for a device configuration either in one call or in two steps.
 */
namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(GenericPiezoCLI.Piezo.PiezoConfiguration settings,
            GenericPiezoCLI.Piezo.PiezoSettingsOptions options, out bool persist);

        bool SelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        /// <summary>
        /// The view model returned here is the type UserSelectActuator takes, so the two calls can
        /// be chained.
        /// </summary>
        DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel AutoSelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        bool UserSelectActuator(DeviceManagerUI.ViewModels.SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
        
    }
}
