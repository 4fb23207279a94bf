using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeLaserDiodeViewModel : GenericDeviceViewModel1
    {
        public TCubeLaserDiodeViewModel(TCubeLaserDiode device) : base(device)
        {
            // Single laser diode channel at 0x50.
            SingleChannels = new LaserDiodeViewModel(device, 0x50);
        }
    }
}
