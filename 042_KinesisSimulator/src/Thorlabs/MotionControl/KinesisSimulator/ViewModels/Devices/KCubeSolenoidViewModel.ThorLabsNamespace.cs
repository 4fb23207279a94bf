/*
 * Wraps a KCube solenoid in a single-channel view model holding one GenericSolenoidViewModel at
 * address 0x21 with empty names.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeSolenoidViewModel : GenericDeviceViewModel1
    {
        public KCubeSolenoidViewModel(KCubeSolenoid device) : base(device)
        {
            SingleChannels = new GenericSolenoidViewModel(device, 0x21, "", "");
        }
    }
}
