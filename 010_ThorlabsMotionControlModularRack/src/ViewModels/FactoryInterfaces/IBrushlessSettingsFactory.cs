/*
 * Declares the dialogs a brushless motor needs. One shows its settings with PID tuner content and
 * a reset-to-defaults handler, and passes a second flag back through persist. The others select an
 * actuator, either in a single call or in two steps: first an automatic selection that returns a
 * view model, then a user prompt shown over a parent window.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces
{
   /// <summary>
   /// Interface used for requesting settings for a brushless motor
   /// </summary>
   public interface IBrushlessSettingsFactory
    {
       bool ShowSettings(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, out bool persist);
       bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);
       SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);
       /// <summary>
       /// Takes the view model that AutoSelectActuator returns, so the automatic choice is made
       /// before the user is asked.
       /// </summary>
       bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, System.Windows.Window parent);
    }
}
