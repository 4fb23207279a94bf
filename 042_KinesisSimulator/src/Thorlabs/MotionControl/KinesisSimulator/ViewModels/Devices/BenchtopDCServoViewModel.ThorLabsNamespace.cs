/*
 * Builds the benchtop DC servo view model with either one or three motor channels, chosen by the
 * device's bay count, each bound to the construction channel at the same position.
 */
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopDCServoViewModel : GenericDeviceViewModelN
    {
        public BenchtopDCServoViewModel(BenchtopDCServoBase device)
            : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));
            // Only a Bays value of exactly 3 adds channels 2 and 3; any other value, such as 2,
            // leaves just Channel 1, and Channels[1] and [2] are then never read.
            if (device.Bays == 3)
            {
                MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
                MultiChannels.Add(new GenericMotorViewModel(device, 0x23, "Channel 3", device.ConstructionDefinition.Channels[2]));
            }
        }
    }
}
