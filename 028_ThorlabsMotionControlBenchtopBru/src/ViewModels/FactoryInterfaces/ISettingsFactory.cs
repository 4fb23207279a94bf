/*
 * Declares the dialogs the brushless UI can request: single-channel settings, multi-channel
 * settings, and actuator selection. Actuator selection can be done directly, automatically into a
 * view model, or by the user under a parent WPF window.
 */
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        /// <summary>
        /// `persist` is an `out` parameter, so every implementation must assign it on each return
        /// path.
        /// </summary>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist);

        MultiChannelSettingsModel ShowMultiSettings(IIndexedPIDTunerContent tunerContent, int selectedChannelNo);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
