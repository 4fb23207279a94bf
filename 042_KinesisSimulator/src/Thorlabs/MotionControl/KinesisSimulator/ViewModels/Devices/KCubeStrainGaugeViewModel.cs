/*
 * Shows a K-Cube strain gauge as one strain gauge channel view model at address 0x50 with an empty
 * name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeStrainGaugeViewModel : GenericDeviceViewModel1
    {
        public KCubeStrainGaugeViewModel(KCubeStrainGauge device) : base(device)
        {
            SingleChannels = new GenericStrainGaugeViewModel(device, 0x50, "");
        }
    }
}
