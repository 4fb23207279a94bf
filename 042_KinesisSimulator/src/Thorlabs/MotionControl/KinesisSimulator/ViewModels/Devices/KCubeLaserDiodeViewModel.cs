/*
 * Shows a K-Cube laser diode as one laser diode channel view model at address 0x50, with no name
 * argument.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeLaserDiodeViewModel : GenericDeviceViewModel1
    {
        public KCubeLaserDiodeViewModel(KCubeLaserDiode device) : base(device)
        {
            SingleChannels = new LaserDiodeViewModel(device, 0x50);
        }
    }
}
