using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KinesisVerticalStageViewModel : GenericDeviceViewModel1
    {
        public KinesisVerticalStageViewModel(KinesisVerticalStage device) : base(device)
        {
            // One motor channel at 0x50 built from the first channel definition.
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
