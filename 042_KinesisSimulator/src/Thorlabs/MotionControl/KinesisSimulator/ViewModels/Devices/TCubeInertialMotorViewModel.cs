/*
 * Wraps a TCube inertial motor in a single-channel view model whose InertialMotorViewModel uses
 * address 0x21 and an empty actuator name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    public class TCubeInertialMotorViewModel : GenericDeviceViewModel1
    {
        public TCubeInertialMotorViewModel(TCubeInertialMotor device) : base(device)
        {
            SingleChannels = new InertialMotorViewModel(device, 0x21,"");
        }
    }
}
