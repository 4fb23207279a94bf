/*
 * Shows the voice-coil controller as one unnamed motor channel at 0x50, the address where
 * BenchtopVoiceCoil registers its simulator, set up from construction channel 0.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopVoiceCoilViewModel : GenericDeviceViewModel1
    {
        public BenchtopVoiceCoilViewModel(BenchtopVoiceCoil device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
