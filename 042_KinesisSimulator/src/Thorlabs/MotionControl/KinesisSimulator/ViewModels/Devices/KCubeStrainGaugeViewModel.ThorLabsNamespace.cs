/*
 * Wraps a KCube strain gauge in a single-channel view model holding one unnamed
 * GenericStrainGaugeViewModel at address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeStrainGaugeViewModel : GenericDeviceViewModel1
    {
        public KCubeStrainGaugeViewModel(KCubeStrainGauge device) : base(device)
        {
            SingleChannels = new GenericStrainGaugeViewModel(device, 0x50, "");
        }
    }
}
