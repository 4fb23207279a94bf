/*
 * Wraps a KCube piezo in a single-channel view model with one unnamed GenericPiezoViewModel, which
 * also uses 0x50 to fetch its simulator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    public class KCubePiezoViewModel : GenericDeviceViewModel1
    {
        public KCubePiezoViewModel(KCubePiezo device) : base(device)
        {
            SingleChannels = new GenericPiezoViewModel(device, 0x50, "");
        }
    }
}
