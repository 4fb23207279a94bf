/*
 * Builds the view model for a TDIEngine device with two motor channels at addresses 0x21 and 0x22,
 * bound to construction channels 0 and 1, so the definition needs at least two channels.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TDIEngineViewModel : GenericDeviceViewModelN
    {
        public TDIEngineViewModel(TDIEngine device)
            : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));
            MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
        }
    }
}
