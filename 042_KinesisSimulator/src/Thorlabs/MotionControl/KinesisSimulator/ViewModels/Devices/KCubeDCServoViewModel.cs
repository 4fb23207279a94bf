/*
 * Wraps a KCube DC servo in a single-channel view model: one unnamed motor channel at address
 * 0x50, configured from the first construction channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeDCServoViewModel : GenericDeviceViewModel1
    {
        public KCubeDCServoViewModel(KCubeDCServo device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
