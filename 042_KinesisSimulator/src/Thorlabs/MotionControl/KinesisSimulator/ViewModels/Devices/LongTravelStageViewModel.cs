/*
 * Shows a long travel stage as one unnamed motor channel at address 0x21, set up from the first
 * construction-definition channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class LongTravelStageViewModel : GenericDeviceViewModel1
    {
        public LongTravelStageViewModel(LongTravelStage device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
