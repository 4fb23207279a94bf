/*
 * Wraps a KCube position aligner in a single-channel view model holding one unnamed
 * GenericQuadViewModel at address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubePositionAlignerViewModel : GenericDeviceViewModel1
    {
        public KCubePositionAlignerViewModel(KCubePositionAligner device) : base(device)
        {
            SingleChannels = new GenericQuadViewModel(device, 0x50, "");
        }
    }
}
