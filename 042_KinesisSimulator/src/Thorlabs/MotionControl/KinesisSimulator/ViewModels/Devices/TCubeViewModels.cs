/*
 * Holds one-channel view models for the T-Cube family, each wrapping its device in one channel
 * view model chosen by the kind of device. The brushless, DC servo and stepper versions also take
 * the first construction-definition channel. Inertial, piezo and quad pass an empty name, and
 * solenoid passes two empty strings. Laser diode, laser source, NanoTrak and quad bind to address
 * 0x50, and the rest bind to 0x21.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    /// <summary>
    /// Reads Channels[0], so a construction definition with an empty channel array throws when this
    /// view model is built.
    /// </summary>
    public class TCubeBrushlessMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeBrushlessMotorViewModel(TCubeBrushlessMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }

    public class TCubeDCServoViewModel : GenericDeviceViewModel1
    {
        public TCubeDCServoViewModel(TCubeDCServo device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }

    public class TCubeInertialMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeInertialMotorViewModel(TCubeInertialMotor device) : base(device)
        {
            SingleChannels = new InertialMotorViewModel(device, 0x21, "");
        }
    }

    public class TCubeLaserDiodeViewModel : GenericDeviceViewModel1
    {
        public TCubeLaserDiodeViewModel(TCubeLaserDiode device) : base(device)
        {
            SingleChannels = new LaserDiodeViewModel(device, 0x50);
        }
    }

    public class TCubeLaserSourceViewModel : GenericDeviceViewModel1
    {
        public TCubeLaserSourceViewModel(TCubeLaserSource device) : base(device)
        {
            SingleChannels = new LaserSourceViewModel(device, 0x50);
        }
    }

    public class TCubeNanoTrakViewModel : GenericDeviceViewModel1
    {
        public TCubeNanoTrakViewModel(TCubeNanoTrak device) : base(device)
        {
            SingleChannels = new GenericNanoTrakViewModel(device, 0x50);
        }
    }

    public class TCubePiezoViewModel : GenericDeviceViewModel1
    {
        public TCubePiezoViewModel(TCubePiezo device) : base(device)
        {
            SingleChannels = new GenericPiezoViewModel(device, 0x21, "");
        }
    }

    /// <summary>
    /// Uses the same quad channel view model and 0x50 address as KCubePositionAlignerViewModel.
    /// </summary>
    public class TCubeQuadViewModel : GenericDeviceViewModel1
    {
        public TCubeQuadViewModel(TCubeQuad device) : base(device)
        {
            SingleChannels = new GenericQuadViewModel(device, 0x50, "");
        }
    }

    public class TCubeSolenoidViewModel : GenericDeviceViewModel1
    {
        public TCubeSolenoidViewModel(TCubeSolenoid device) : base(device)
        {
            SingleChannels = new GenericSolenoidViewModel(device, 0x21, "", "");
        }
    }

    /// <summary>
    /// Like the other T-Cube motors, binds to 0x21 where the K-Cube stepper uses 0x50.
    /// </summary>
    public class TCubeStepperMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeStepperMotorViewModel(TCubeStepperMotor device) : base(device)
        {
            SingleChannels = new GenericMotorViewModel(device, 0x21, "", device.ConstructionDefinition.Channels[0]);
        }
    }
}
