/*
 * Wraps a KCube laser diode in a single-channel view model holding a LaserDiodeViewModel at
 * address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeLaserDiodeViewModel : GenericDeviceViewModel1
    {
        public KCubeLaserDiodeViewModel(KCubeLaserDiode device) : base(device)
        {
            SingleChannels = new LaserDiodeViewModel(device, 0x50);
        }
    }
}
