/*
 * Builds the benchtop stepper motor view model with Channel 1 always present and Channels 2 and 3
 * only when the device reports three bays, each bound to the matching construction channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopStepperMotorViewModel : GenericDeviceViewModelN
    {
        public BenchtopStepperMotorViewModel(BenchtopStepperMotor device) : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));

            // Any Bays value other than 3 leaves the view model with a single channel.
            if (device.Bays == 3)
            {
                MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
                MultiChannels.Add(new GenericMotorViewModel(device, 0x23, "Channel 3", device.ConstructionDefinition.Channels[2]));
            }
        }
    }
}
