/*
 * Shows a T-Cube strain gauge as one strain gauge channel at address 0x21 with an empty name,
 * where the K-Cube version uses 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeStrainGaugeViewModel : GenericDeviceViewModel1
    {
        public TCubeStrainGaugeViewModel(TCubeStrainGauge device) : base(device)
        {
            SingleChannels = new GenericStrainGaugeViewModel(device, 0x21, "");
        }
    }
}
