/*
 * Presents a benchtop voice coil as one motor channel, configured from the device's first channel
 * definition.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopVoiceCoilViewModel : GenericDeviceViewModel1
    {
        /// <summary>
        /// The device's construction definition must list at least one channel, since Channels[0]
        /// is read here.
        /// </summary>
        public BenchtopVoiceCoilViewModel(BenchtopVoiceCoil device) : base(device)
        {
            // A single channel at address 0x50 with no display name.
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
