/*
 * Wraps a polarizer in a single-channel view model holding one GenericPolarizerViewModel at
 * address 0x21 with empty names.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class PolarizerViewModel : GenericDeviceViewModel1
    {
        public PolarizerViewModel(Polarizer device) : base(device)
        {
            SingleChannels = new GenericPolarizerViewModel(device, 0x21, "", "");
        }
    }
}
