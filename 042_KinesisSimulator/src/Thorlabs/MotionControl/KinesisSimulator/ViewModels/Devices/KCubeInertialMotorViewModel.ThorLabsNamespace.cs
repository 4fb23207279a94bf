/*
 * Wraps a one-channel KCube inertial motor in a single-channel view model whose
 * InertialMotorViewModel sits at address 0x21 with an empty actuator name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    public class KCubeInertialMotorViewModel : GenericDeviceViewModel1
    {
        public KCubeInertialMotorViewModel(KCubeInertialMotor_1Ch device)
            : base(device)
        {
            SingleChannels = new InertialMotorViewModel(device, 0x21, "");
        }
    }
}
