/*
 * An interface of four dialog calls: one shows the motor settings with a PID tuner and a stage
 * reset handler, and three choose an actuator, of which only UserSelectActuator takes a parent
 * Window.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Dialog services the display model uses to show settings and choose an actuator by its part
    /// number.
    /// </summary>
    public interface ISettingsFactory
    {
        /// <summary>
        /// persist is an out parameter, so every implementation must assign it on each return path,
        /// even when returning false.
        /// </summary>
        bool ShowSettings(IMotorMoveSettings motorMoveSettings, Version version, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, string partNumber, out bool persist);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        /// <summary>
        /// Its result has the type that UserSelectActuator takes, so the two can be called in that
        /// order.
        /// </summary>
        SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect);

        bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent);
    }
}
