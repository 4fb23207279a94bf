/*
 * Wraps a TCube brushless motor in a single-channel view model: one unnamed motor channel at
 * address 0x21, configured from the first construction channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeBrushlessMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeBrushlessMotorViewModel(TCubeBrushlessMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
