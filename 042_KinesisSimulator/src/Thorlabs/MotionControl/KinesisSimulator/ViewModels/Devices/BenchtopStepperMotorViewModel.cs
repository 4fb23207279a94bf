/*
 * Always adds one channel at 0x21 from construction channel 0. Only when Bays is 3 does it add
 * channels at 0x22 and 0x23 from channels 1 and 2, which must then exist; any other Bays value
 * gives one channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopStepperMotorViewModel : GenericDeviceViewModelN
    {
        public BenchtopStepperMotorViewModel(BenchtopStepperMotor device) : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));
            if (device.Bays == 3)
            {
                MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
                MultiChannels.Add(new GenericMotorViewModel(device, 0x23, "Channel 3", device.ConstructionDefinition.Channels[2]));
            }
        }
    }
}
