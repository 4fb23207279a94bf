/*
 * Wraps a TCube stepper motor in a single-channel view model: one unnamed motor channel at address
 * 0x21, configured from the device's first construction channel, so the definition must list at
 * least one channel.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeStepperMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeStepperMotorViewModel(TCubeStepperMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
