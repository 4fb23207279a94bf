/*
 * Shows a TDI engine as two motor channels at 0x21 and 0x22, named Channel 1 and Channel 2. They
 * are built from construction channels 0 and 1, which must both exist.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TDIEngineViewModel : GenericDeviceViewModelN
    {
        public TDIEngineViewModel(TDIEngine device) : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));
            MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
        }
    }
}
