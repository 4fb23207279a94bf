namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    /// <summary>
    /// The settings every piezo controller has; further sections are read through their own
    /// interfaces.
    /// </summary>
    public interface IPiezoDeviceSettings : ICommonPiezoDeviceSettings, IControlDeviceSettings
    {
    }

    /// <summary>
    /// What the settings dialog of a piezo controller needs to know about the device.
    /// </summary>
    public class PiezoSettingsOptions
    {
        public int MaxVoltage { get; set; }

        public bool VariableMaxVoltage { get; set; }

        public decimal MaxTravel { get; set; }

        /// <summary>The model shown on the panel: the output range, and the travel when a position sensor is fitted.</summary>
        public string Model()
        {
            return MaxTravel > 0 ? $"{MaxVoltage}V {MaxTravel:0.##}µm" : $"{MaxVoltage}V";
        }
    }
}
