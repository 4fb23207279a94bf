/*
 * Wraps a KCube NanoTrak in a single-channel view model holding a GenericNanoTrakViewModel at
 * address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeNanoTrakViewModel : GenericDeviceViewModel1
    {
        public KCubeNanoTrakViewModel(KCubeNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }
}
