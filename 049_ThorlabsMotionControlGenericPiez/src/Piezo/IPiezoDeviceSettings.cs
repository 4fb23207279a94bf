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
    }
}
