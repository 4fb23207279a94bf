/*
 * Wraps a TCube piezo in a single-channel view model with one unnamed GenericPiezoViewModel, which
 * also uses 0x21 to fetch its simulator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    public class TCubePiezoViewModel : GenericDeviceViewModel1
    {
        public TCubePiezoViewModel(TCubePiezo device) : base(device)
        {
            SingleChannels = new GenericPiezoViewModel(device, 0x21, "");
        }
    }
}
