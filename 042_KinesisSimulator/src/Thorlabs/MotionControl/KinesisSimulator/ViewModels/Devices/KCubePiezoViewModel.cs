using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubePiezoViewModel : GenericDeviceViewModel1
    {
        public KCubePiezoViewModel(KCubePiezo device) : base(device)
        {
            // Single piezo channel at 0x50.
            SingleChannels = new GenericPiezoViewModel(device, 0x50, "");
        }
    }
}
