/*
 * Shows a K-Cube NanoTrak as one NanoTrak channel view model at address 0x50, with no name
 * argument.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeNanoTrakViewModel : GenericDeviceViewModel1
    {
        public KCubeNanoTrakViewModel(KCubeNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }
}
