/*
 * Wraps a filter flipper in a single-channel view model holding one GenericFFViewModel at address
 * 0x21 with empty name strings.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class FilterFlipperViewModel : GenericDeviceViewModel1
    {
        public FilterFlipperViewModel(FilterFlipper device) : base(device)
        {
            SingleChannels = new GenericFFViewModel(device, 0x21, "","");
        }
    }
}
