/*
 * Adapts one TCubeStepper to the generic advanced-motor model, exposing the same stepper object
 * both as the motor Device and as the core Controller. FetchDeviceInfo has to run before
 * DeviceInfo is read. Until then DeviceInfo is null, and it is also null when the fetched info is
 * not a SingleDeviceInfo.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.TCube.StepperMotorCLI;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.Model
{
    /// <summary>
    /// Model for the generic advanced-motor UI over one TCubeStepper.
    /// </summary>
    public class TCubeStepperModel : GenericAdvancedMotorModel
    {
        public TCubeStepperModel(TCubeStepper stepperMotor)
        {
            _stepperMotor = stepperMotor;
        }

        public override IGenericAdvancedMotor Device
        {
            get { return _stepperMotor; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _stepperMotor; }
        }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        readonly TCubeStepper _stepperMotor;
    }
}
