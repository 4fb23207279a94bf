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
    /// Settings of a benchtop piezo channel, which also holds a force calibration.
    /// </summary>
    public interface IBenchtopPiezoDeviceSettings : IPiezoDeviceSettings, IForceCalibrationSettings
    {
    }

    /// <summary>
    /// What the settings dialog of a piezo controller needs to know about the device.
    /// </summary>
    public class PiezoSettingsOptions
    {
        public enum PiezoTypes
        {
            Piezo,
            IntegratedPrecisionPiezo,
        }

        public PiezoTypes PiezoType { get; set; }

        public int MaxVoltage { get; set; }

        public bool VariableMaxVoltage { get; set; }

        public decimal MaxTravel { get; set; }

        public DeviceManagerCLI.Version FirmwareVersion { get; set; } = new DeviceManagerCLI.Version(0);

        /// <summary>The model shown on the panel: the output range, and the travel when a position sensor is fitted.</summary>
        public string Model()
        {
            return MaxTravel > 0 ? $"{MaxVoltage}V {MaxTravel:0.##}µm" : $"{MaxVoltage}V";
        }
    }
}
