using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeLaserSourceViewModel : GenericDeviceViewModel1
    {
        public KCubeLaserSourceViewModel(KCubeLaserSource device) : base(device)
        {
            // Single laser source channel at 0x50.
            SingleChannels = new LaserSourceViewModel(device, 0x50);
        }
    }
}
