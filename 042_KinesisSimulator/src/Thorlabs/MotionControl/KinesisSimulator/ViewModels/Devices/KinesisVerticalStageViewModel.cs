/*
 * Shows a vertical stage as one unnamed motor channel at address 0x50, set up from the first
 * construction-definition channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KinesisVerticalStageViewModel : GenericDeviceViewModel1
    {
        public KinesisVerticalStageViewModel(KinesisVerticalStage device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
