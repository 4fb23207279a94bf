/*
 * Wraps a TCube strain gauge in a single-channel view model holding one unnamed
 * GenericStrainGaugeViewModel at address 0x21.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeStrainGaugeViewModel : GenericDeviceViewModel1
    {
        public TCubeStrainGaugeViewModel(TCubeStrainGauge device) : base(device)
        {
            SingleChannels = new GenericStrainGaugeViewModel(device, 0x21, "");
        }
    }
}
