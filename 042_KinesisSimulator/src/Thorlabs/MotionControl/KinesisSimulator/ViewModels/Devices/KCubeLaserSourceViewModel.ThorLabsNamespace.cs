/*
 * Wraps a KCube laser source in a single-channel view model holding one LaserSourceViewModel at
 * address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeLaserSourceViewModel : GenericDeviceViewModel1
    {
        public KCubeLaserSourceViewModel(KCubeLaserSource device) : base(device)
        {
            SingleChannels = new LaserSourceViewModel(device, 0x50);
        }
    }
}
