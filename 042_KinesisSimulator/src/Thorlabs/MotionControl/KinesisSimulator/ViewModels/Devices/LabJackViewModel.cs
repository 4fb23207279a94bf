/*
 * Shows a lab jack as one unnamed motor channel at address 0x21, set up from the first
 * construction-definition channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class LabJackViewModel : GenericDeviceViewModel1
    {
        public LabJackViewModel(LabJack device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
