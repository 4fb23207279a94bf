/*
 * Wraps a TCube NanoTrak in a single-channel view model holding a GenericNanoTrakViewModel at
 * address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeNanoTrakViewModel : GenericDeviceViewModel1
    {
        public TCubeNanoTrakViewModel(TCubeNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }
}
