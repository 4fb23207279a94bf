/*
 * Holds four one-channel view models for K-Cube piezo, stepper, brushless and DC servo devices.
 * Each binds its single channel to address 0x50 with an empty name. The three motor versions also
 * pass construction channel 0, so that channel must exist or building the view model throws.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubePiezoViewModel : GenericDeviceViewModel1
    {
        public KCubePiezoViewModel(KCubePiezo device) : base(device)
        {
            SingleChannels = new GenericPiezoViewModel(device, 0x50, "");
        }
    }

    public class KCubeStepperMotorViewModel : GenericDeviceViewModel1
    {
        public KCubeStepperMotorViewModel(KCubeStepperMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }

    public class KCubeBrushlessMotorViewModel : GenericDeviceViewModel1
    {
        public KCubeBrushlessMotorViewModel(KCubeBrushlessMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }

    public class KCubeDCServoViewModel : GenericDeviceViewModel1
    {
        public KCubeDCServoViewModel(KCubeDCServo device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x50, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
