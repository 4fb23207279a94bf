/*
 * Shows a benchtop NanoTrak as one NanoTrak channel view model at address 0x50, with no channel
 * name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopNanoTrakViewModel : GenericDeviceViewModel1
    {
        public BenchtopNanoTrakViewModel(BenchtopNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }
}
