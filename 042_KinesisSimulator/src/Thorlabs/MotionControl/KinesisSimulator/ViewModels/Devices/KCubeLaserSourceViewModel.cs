/*
 * Shows a K-Cube laser source as one laser source channel view model at address 0x50, with no name
 * argument.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeLaserSourceViewModel : GenericDeviceViewModel1
    {
        public KCubeLaserSourceViewModel(KCubeLaserSource device) : base(device)
        {
            SingleChannels = new LaserSourceViewModel(device, 0x50);
        }
    }
}
