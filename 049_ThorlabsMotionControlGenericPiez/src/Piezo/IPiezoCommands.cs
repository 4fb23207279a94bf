/*
 * Parameter interfaces for piezo commands. Each one extends IFunctionParameters with a single
 * settable value: control mode, position, percentage, step size, jog direction or voltage.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using System;

    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    /// <summary>
    /// Interface for setControlMode;
    /// </summary>
    public interface ISetControlModeFunction : IFunctionParameters
    {
        /// <summary>
        /// Takes one of the four PiezoControlModeTypes values, open or closed loop, each with or
        /// without smoothing (1 to 4).
        /// </summary>
        PiezoControlModeTypes ControlMode { get; set; }
    }

    public interface ISetPositionFunction : IFunctionParameters
    {
        decimal Position { get; set; }
    }

    public interface ISetPercentageFunction : IFunctionParameters
    {
        decimal Percentage { get; set; }
    }

    public interface ISetStepSizeFunction : IFunctionParameters
    {
        decimal StepSize { get; set; }
    }

    public interface ISetDirectionFunction : IFunctionParameters
    {
        /// <summary>
        /// Uses the jog direction enum nested in ControlSettings.
        /// </summary>
        ControlSettings.PiezoJogDirection Direction { get; set; }
    }

    public interface ISetVoltageFunction : IFunctionParameters
    {
        Decimal Voltage { get; set; }
    }
}
