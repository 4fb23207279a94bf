/*
 * Wraps a TCube laser diode in a single-channel view model holding a LaserDiodeViewModel at
 * address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeLaserDiodeViewModel : GenericDeviceViewModel1
    {
        public TCubeLaserDiodeViewModel(TCubeLaserDiode device) : base(device)
        {
            SingleChannels = new LaserDiodeViewModel(device, 0x50);
        }
    }
}
