using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.DCServoCLI;

namespace Thorlabs.MotionControl.KCube.DCServoUI.Model
{
    /// <summary>
    /// Model for the generic advanced-motor UI over one KCubeDCServo; also the stage reset handler.
    /// </summary>
    public class KCubeDCServoModel : GenericAdvancedMotorModel, IResetStageToDefaultsHandler
    {
        public KCubeDCServoModel(KCubeDCServo kCubeDCServo)
        {
            _kCubeDCServo = kCubeDCServo;
        }

        public KCubeDCServo KCubeDCServo
        {
            get { return _kCubeDCServo; }
        }

        public override IGenericAdvancedMotor Device
        {
            get { return _kCubeDCServo; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _kCubeDCServo; }
        }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Returns null for a stage id not in the table.
        /// </summary>
        public string FindActuatorFromDeviceInfo(int stageID)
        {
            string actuator;
            return _knownActuators.TryGetValue(stageID, out actuator) ? actuator : null;
        }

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
        /// Runs once per model; a failed reset leaves the flag clear so it can be retried.
        /// </summary>
        public void ResetStageToDefaults()
        {
            try
            {
                if (!ResetStageToDefaultsActive)
                {
                    VerifyDevice(GetCurrentMethod());
                    KCubeDCServo.ResetStageToDefaults();
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public bool ResetStageToDefaultsActive { get; private set; }

        readonly Dictionary<int, string> _knownActuators = new Dictionary<int, string>
        {
            {2, "Z606"}, {3, "Z612"}, {4, "Z625"}, {5, "CR1-Z6"}, {6, "PRM1-Z8"}, {7, "MTS25-Z8"},
            {8, "MTS50-Z8"}, {9, "Z825"}, {10, "Z812"}, {11, "Z806"}, {12, "CR1-Z7"}, {13, "PRMTZ8"},
            {14, "PY004Z8 Yaw"}, {15, "PY004Z8 Pitch"}, {16, "GNL10-Z6"}, {17, "GNL18-Z6"}, {18, "MGS60"},
            {19, "MGS80"}, {20, "T25X"}, {21, "Z906"}, {22, "Z912"}, {23, "Z925"}
        };

        readonly KCubeDCServo _kCubeDCServo;
    }
}
