/*
 * Shows an integrated precision piezo as one channel view model at address 0x21 with an empty
 * name, rather than a multi-channel list.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class IntegratedPrecisionPiezoViewModel : GenericDeviceViewModel1
    {
        public IntegratedPrecisionPiezoViewModel(IntegratedPrecisionPiezo device) : base(device)
        {
            SingleChannels = new IntegratedPrecisionPiezoChannelViewModel(device, 0x21, "");
        }
    }
}
