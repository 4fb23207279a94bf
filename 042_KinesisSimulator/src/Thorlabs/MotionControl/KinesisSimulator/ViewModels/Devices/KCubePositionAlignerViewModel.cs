/*
 * Shows a K-Cube position aligner through the quad channel view model at address 0x50, with an
 * empty channel name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubePositionAlignerViewModel : GenericDeviceViewModel1
    {
        public KCubePositionAlignerViewModel(KCubePositionAligner device) : base(device)
        {
            SingleChannels = new GenericQuadViewModel(device, 0x50, "");
        }
    }
}
