namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public abstract partial class GenericDeviceBase
    {
        /// <summary>
        /// Addresses a message can be sent to: the unit itself, or its first channel.
        /// </summary>
        public enum DestinationFilter : byte
        {
            PARAM1_FILTER_CHANNEL_1 = 0x21,
            CHANNEL_BASE = DeviceAddress
        }
    }
}
