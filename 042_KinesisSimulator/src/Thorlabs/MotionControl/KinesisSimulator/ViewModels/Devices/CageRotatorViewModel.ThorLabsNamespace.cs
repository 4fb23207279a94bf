/*
 * Wraps a cage rotator in a single-channel view model: one unnamed motor channel at address 0x21,
 * built from the first construction channel, which must exist.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class CageRotatorViewModel : GenericDeviceViewModel1
    {
        public CageRotatorViewModel(CageRotator device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
