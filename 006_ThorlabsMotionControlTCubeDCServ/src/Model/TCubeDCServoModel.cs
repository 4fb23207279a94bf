/*
 * Wraps one TCube DC servo for the generic advanced-motor UI model, and exposes the same servo
 * instance as both Device and Controller. FetchDeviceInfo loads controller info into DeviceInfo.
 * GetStageID then reads a stage ID from bytes 10 and 11 of that info's device-dependant data.
 * FindActuatorFromDeviceInfo turns such an ID into an actuator name through a fixed table.
 * FetchDeviceInfo must run before GetStageID, because GetStageID dereferences DeviceInfo.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.TCube.DCServoUI.Model
{
    public class TCubeDCServoModel :
        GenericAdvancedMotorModel
    {
        public TCubeDCServoModel(TCubeDCServo tCubeDcServo)
        {
            _tCubeDCServo = tCubeDcServo;
        }

        public TCubeDCServo DCServo
        {
            get
            { return _tCubeDCServo; }
        }

        public override IGenericAdvancedMotor Device
        {
            get { return this._tCubeDCServo; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return this._tCubeDCServo; }
        }

        public override void FetchDeviceInfo()
        {
            // The 'as' cast leaves DeviceInfo null if the base returns any other info type.
            this.DeviceInfo = base.GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public string FindActuatorFromDeviceInfo(int stageID)
        {
            // An ID that is not in the table, such as 1 or 24, gives null rather than throwing.
            if(_knownActuators.ContainsKey(stageID))
            {
                return _knownActuators[stageID];
            }

            return null;
        }

        public int GetStageID()
        {
            // Byte 11 is the high byte and byte 10 the low byte; for example 0x00 and 0x07 give (0
            // << 8) + 7 = 7, which the table maps to "MTS25-Z8".
            Byte msb = DeviceInfo.DeviceDependantData[11];
            UInt16 lsb = DeviceInfo.DeviceDependantData[10];
            return (((int)msb) << 8) + lsb;
        }

        public PotentiometerParameters_DeviceUnit GetPotentiometerParams_DeviceUnit()
        {
            try
            {
                // Only DeviceException is caught, reported and turned into a null result; any
                // other exception passes to the caller.
                base.VerifyDevice(base.GetCurrentMethod());
                return DCServo.GetPotentiometerParams_DeviceUnit();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        Dictionary<int, string> _knownActuators = new Dictionary<int, string>
        {
            {2, "Z606"},
            {3, "Z612"},
            {4, "Z625"},
            {5, "CR1-Z6"},
            {6, "PRM1-Z8"},
            {7, "MTS25-Z8"},
            {8, "MTS50-Z8"},
            {9, "Z825"},
            {10, "Z812"},
            {11, "Z806"},
            {12, "CR1-Z7"},
            {13, "PRMTZ8"},
            {14, "PY004Z8 Yaw"},
            {15, "PY004Z8 Pitch"},
            {16, "GNL10-Z6"},
            {17, "GNL18-Z6"},
            {18, "MGS60"},
            {19, "MGS80"},
            {20, "T25X"},
            {21, "Z906"},
            {22, "Z912" },
            {23, "Z925" }
        };

        readonly TCubeDCServo _tCubeDCServo;
    }
}
