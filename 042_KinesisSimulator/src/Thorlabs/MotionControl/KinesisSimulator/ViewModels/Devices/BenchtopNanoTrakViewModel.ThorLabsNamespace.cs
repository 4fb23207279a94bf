/*
 * Wraps a benchtop NanoTrak device in a single-channel view model whose one channel is a
 * GenericNanoTrakViewModel at address 0x50.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopNanoTrakViewModel : GenericDeviceViewModel1
    {
        public BenchtopNanoTrakViewModel(BenchtopNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }
}
