/*
 * Shows a K-Cube solenoid as one solenoid channel view model at address 0x21, with empty strings
 * for both text arguments.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeSolenoidViewModel : GenericDeviceViewModel1
    {
        public KCubeSolenoidViewModel(KCubeSolenoid device) : base(device)
        {
            SingleChannels = new GenericSolenoidViewModel(device, 0x21, "", "");
        }
    }
}
