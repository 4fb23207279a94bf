/*
 * Settings-group interfaces for analog output and display mode, plus ISetDisplayMode, a command
 * parameter carrying one display mode value.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    public interface IAnalogOutputSettings
    {
        AnalogOutputSettings AnalogOutput { get; }
    }

    #region StrainGaugeCommandInterfaces
    public interface ISetDisplayMode : IFunctionParameters
    {
        DisplayModeSettings.TSGDisplayModes DisplayMode { get; set; }
    }

    public interface IDisplayModeSettings
    {
        /// <summary>
        /// Holds the whole settings group, whereas ISetDisplayMode.DisplayMode holds a single enum
        /// value.
        /// </summary>
        DisplayModeSettings DisplayMode { get; }
    }
    #endregion
}
