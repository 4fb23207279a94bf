using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.Model
{
    /// <summary>
    /// Model for the generic advanced-motor UI over one KCubeStepper.
    /// </summary>
    public class KCubeStepperModel : GenericAdvancedMotorModel
    {
        public KCubeStepperModel(KCubeStepper stepperMotor)
        {
            _stepperMotor = stepperMotor;
        }

        public KCubeStepper StepperMotor
        {
            get { return _stepperMotor; }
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

        /// <summary>
        /// Byte 11 of the device data is the high byte and byte 10 the low byte of the stage id.
        /// </summary>
        public int GetStageID()
        {
            Byte msb = DeviceInfo.DeviceDependantData[11];
            UInt16 lsb = DeviceInfo.DeviceDependantData[10];
            return (((int)msb) << 8) + lsb;
        }

        /// <summary>
        /// The first default actuator whose stored settings list the stage id; null for ids 0 and 1
        /// or when none does.
        /// </summary>
        public string FindActuatorFromDeviceInfo(int stageID)
        {
            if (stageID <= 1)
            {
                return null;
            }
            return DeviceSettingsManagerExt.DeviceSettingsDetailsCollection((uint)DeviceTypeNo, DeviceSettingsManagerExt.CustomFilterOptions.Default, stageID)
                .Select(item => item.ActuatorName).FirstOrDefault();
        }

        readonly KCubeStepper _stepperMotor;
    }
}
