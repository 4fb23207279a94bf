namespace Thorlabs.MotionControl.DeviceManagerCLI.Settings
{
    /// <summary>
    /// Settings that hold the auxiliary I/O port configurations of a controller board.
    /// </summary>
    public interface IAuxIOPortConfigurationSettingsArray : IDeviceSettingsBase
    {
        AuxIOPortConfigurationSettingsArray AuxPortConfigArray { get; }
    }

    /// <summary>
    /// Settings that hold the I/O port configurations of a controller board.
    /// </summary>
    public interface IIOPortConfigurationSettingsArray : IDeviceSettingsBase
    {
        IOPortConfigurationSettingsArray PortConfigArray { get; }
    }

    /// <summary>
    /// Settings that hold the LCD display settings of a controller.
    /// </summary>
    public interface ILCDDisplaySettings : IDeviceSettingsBase
    {
        LCDSettings LCD { get; }
    }
}
