using System.Collections.Generic;

namespace Thorlabs.MotionControl.Controls
{
    /// <summary>
    /// What every designer-friendly device control offers its host.
    /// </summary>
    public interface IDeviceInterface
    {
        List<int> DeviceTypeIDs { get; }
        int ChannelCount { get; }
        string SerialNumber { get; set; }
        bool LargeView { get; set; }
        int ChannelNumber { get; set; }
        bool IsConnected { get; }
        bool CloseDevice();
        bool CreateDevice();
        bool ToggleSize();
    }
}
