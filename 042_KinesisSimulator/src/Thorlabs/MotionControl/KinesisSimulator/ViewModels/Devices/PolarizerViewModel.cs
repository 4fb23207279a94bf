/*
 * Shows a polarizer as one polarizer channel view model at address 0x21, with empty strings for
 * both text arguments.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class PolarizerViewModel : GenericDeviceViewModel1
    {
        public PolarizerViewModel(Polarizer device) : base(device)
        {
            SingleChannels = new GenericPolarizerViewModel(device, 0x21, "", "");
        }
    }
}
