/*
 * Declares the settings dialogs the TEC display view model uses: editing device settings, and
 * choosing the connected actuator either at once or in automatic and user stages.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels.FactoryInterfaces
{
   public interface ISettingsFactory
   {
      bool ShowSettings(TECConfiguration settings, out bool persist);
      bool SelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
      /// <summary>
      /// The display view model treats a null result as needing no user step.
      /// </summary>
      SelectDeviceSettingsViewModel AutoSelectActuator(DeviceManagerCLI.DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
      bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
   }
}
