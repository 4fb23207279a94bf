/*
 * Declares the dialogs a piezo view model can ask for: the settings dialog and the choice of
 * stored settings for an actuator. A view model can then open them without knowing which window
 * owns them.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlMode, out bool persist);
        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);
        /// <summary>
        /// SettingsFactory returns null here when a settings set was chosen automatically;
        /// otherwise it returns a view model to hand to UserSelectActuator.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
