/*
 * Builds the view model for a three-channel benchtop brushless motor by adding one
 * GenericMotorViewModel per channel to MultiChannels, pairing addresses 0x21, 0x22 and 0x23 with
 * construction channels 0, 1 and 2.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopBrushlessMotorViewModel : GenericDeviceViewModelN
    {
        public BenchtopBrushlessMotorViewModel(BenchtopBrushlessMotor device)
            : base(device)
        {
            // The construction definition must list at least three channels, or the indexing below
            // throws.
            MultiChannels.Add(new GenericMotorViewModel(device, 0x21, "Channel 1", device.ConstructionDefinition.Channels[0]));
            MultiChannels.Add(new GenericMotorViewModel(device, 0x22, "Channel 2", device.ConstructionDefinition.Channels[1]));
            MultiChannels.Add(new GenericMotorViewModel(device, 0x23, "Channel 3", device.ConstructionDefinition.Channels[2]));
        }
    }
}
