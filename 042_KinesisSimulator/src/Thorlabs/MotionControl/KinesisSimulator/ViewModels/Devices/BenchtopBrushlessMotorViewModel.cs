/*
 * Builds one motor channel view model for each channel in the device's construction definition.
 * Each one gets a bay address and a display name numbered from 1, so index 0 becomes "Channel 1"
 * at 0x21.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopBrushlessMotorViewModel : GenericDeviceViewModelN
    {
        public BenchtopBrushlessMotorViewModel(BenchtopBrushlessBase device) : base(device)
        {
            // The loop count comes from Channels.Length, so channel view models match definition
            // entries index for index.
            for (var channelIndex = 0; channelIndex < device.ConstructionDefinition.Channels.Length ; channelIndex++)
            {
                var address = GetBayAddress(channelIndex);
                var channelName = CreateChannelName(channelIndex);

                MultiChannels.Add(new GenericMotorViewModel(device, address, channelName, device.ConstructionDefinition.Channels[channelIndex]));
            }
        }

        private static string CreateChannelName(int channelIndex)
        {
            return $"Channel {channelIndex + 1}";
        }

        /// <summary>
        /// Maps indexes 0, 1 and 2 to bays 0x21, 0x22 and 0x23. Any other index falls back to 0x21,
        /// so a fourth channel would share the first channel's bay.
        /// </summary>
        private static byte GetBayAddress(int channelIndex)
        {
            switch (channelIndex)
            {
                case 0:
                    return 0x21;
                case 1:
                    return 0x22;
                case 2:
                    return 0x23;
                default:
                    return 0x21;
            }
        }
    }
}
