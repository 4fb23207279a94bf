/*
 * Adapts one integrated stepper motor to the generic advanced-motor model. The motor passed to the
 * constructor is returned as the typed motor, as Device and as Controller, so base-class
 * operations and derived models all act on one object. Device calls check the device first and
 * report a DeviceException instead of letting it propagate.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model
{
    public class IntegratedStepperModel : GenericAdvancedMotorModel
    {
        private readonly IntegratedStepperMotor _integratedStepperMotor;

        public IntegratedStepperModel(IntegratedStepperMotor integratedStepperMotor)
        {
            _integratedStepperMotor = integratedStepperMotor;
        }

        public IntegratedStepperMotor IntegratedStepperMotor
        {
            get { return _integratedStepperMotor; }
        }

        public override IGenericAdvancedMotor Device
        {
            get { return _integratedStepperMotor; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _integratedStepperMotor; }
        }

        public override void FetchDeviceInfo()
        {
            // The as-cast leaves DeviceInfo null when the returned info is not a SingleDeviceInfo.
            // Derived models later read DeviceInfo.Name from this cached value.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.SingleDeviceInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public PotentiometerParameters_DeviceUnit GetPotentiometerParams_DeviceUnit()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return IntegratedStepperMotor.GetPotentiometerParams_DeviceUnit();
            }
            catch (DeviceException de)
            {
                ReportDeviceExceptions(de);
                // Callers get null instead of an exception when the device check or the read
                // fails.
                return null;
            }
        }
    }
}
