/*
 * Shows a cage rotator as one unnamed motor channel at address 0x21, set up from the first channel
 * of its construction definition.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class CageRotatorViewModel : GenericDeviceViewModel1
    {
        public CageRotatorViewModel(CageRotator device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
