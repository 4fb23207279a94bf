namespace Thorlabs.MotionControl.DeviceManagerUI.Models
{
    /// <summary>
    /// The travel of one motor channel: its range in real units and the device units per real unit.
    /// </summary>
    public class DevicePhysicalInfoModel
    {
        public decimal MaxValue { get; set; }

        public decimal MinValue { get; set; }

        public int RealToDeviceUnitRatio { get; set; }

        public string Units { get; set; }
    }
}
