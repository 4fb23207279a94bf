/*
 * Shows a K-Cube inertial motor as one inertial motor channel view model at address 0x21 with an
 * empty name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class KCubeInertialMotorViewModel : GenericDeviceViewModel1
    {
        public KCubeInertialMotorViewModel(InertialMotor device) : base(device)
        {
            SingleChannels = new InertialMotorViewModel(device, 0x21, "");
        }
    }
}
