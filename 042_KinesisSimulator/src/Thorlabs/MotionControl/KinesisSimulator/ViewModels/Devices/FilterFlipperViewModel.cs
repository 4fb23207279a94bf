/*
 * Shows a filter flipper as one flipper channel view model at address 0x21, with empty strings for
 * both text arguments.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class FilterFlipperViewModel : GenericDeviceViewModel1
    {
        public FilterFlipperViewModel(FilterFlipper device) : base(device)
        {
            SingleChannels = new GenericFFViewModel(device, 0x21, "", "");
        }
    }
}
