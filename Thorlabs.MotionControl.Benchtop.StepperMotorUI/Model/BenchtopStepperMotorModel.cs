using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.Model
{
    /// <summary>
    /// Model for the generic advanced-motor UI over one channel of a benchtop stepper; the
    /// benchtop is the controller and the channel the motor.
    /// </summary>
    public class BenchtopStepperMotorModel : GenericAdvancedMotorModel
    {
        public BenchtopStepperMotorModel(BenchtopStepperMotor stepperMotor, short channel)
        {
            _stepperMotor = stepperMotor;
            _channel = stepperMotor.GetChannel(channel);
        }

        public override IGenericAdvancedMotor Device
        {
            get { return _channel; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _stepperMotor; }
        }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as RackDeviceInfo;
        }

        public RackDeviceInfo DeviceInfo { get; private set; }

        readonly BenchtopStepperMotor _stepperMotor;
        readonly StepperMotorChannel _channel;
    }
}
