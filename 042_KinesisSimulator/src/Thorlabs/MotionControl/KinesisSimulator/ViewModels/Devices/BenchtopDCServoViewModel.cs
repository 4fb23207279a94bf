/*
 * Builds the channel list for a benchtop DC servo. Channel 1 is always added at address 33.
 * Channels 2 and 3, at addresses 34 and 35, are added only when the device reports exactly three
 * bays. Each channel uses the construction definition entry at the same index.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopDCServoViewModel : GenericDeviceViewModelN
    {
        public BenchtopDCServoViewModel(BenchtopDCServoBase device)
            : base(device)
        {
            MultiChannels.Add(new GenericMotorViewModel(device, 33, "Channel 1", device.ConstructionDefinition.Channels[0]));
            if (device.Bays == 3)
            {
                MultiChannels.Add(new GenericMotorViewModel(device, 34, "Channel 2", device.ConstructionDefinition.Channels[1]));
                MultiChannels.Add(new GenericMotorViewModel(device, 35, "Channel 3", device.ConstructionDefinition.Channels[2]));
            }
        }
    }
}
