/*
 * Extends the DC motor simulator with a scan-mode flag. UpdateScanMode reads the flag from the
 * stored scan parameters, copies it into the BVCStatus object and pushes a status update.
 * PopulateStatusStruct copies the flag again under the shared lock each time the status structure
 * is built.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class BVCSimulator : DCMotorSimulator
    {
        public BVCSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotorDevice)
            : base(deviceID, deviceType, deviceAddress, genericMotorDevice, new BVCStatus())
        {
            ScanMode = false;
        }

        public bool ScanMode { get; private set; }
        
        public bool UpdateScanMode()
        {
            var scanParams = GenericMotor.RetrieveData<BVCScanParamsParameters>(DeviceConstants.Getters.MOT_GET_SCANPARAMS, DeviceAddress);
            // Missing scan parameters count as scan mode off; any Enabled value above 0 turns it
            // on.
            ScanMode = scanParams.HasValue && scanParams.Value.Enabled > 0;

            var bvcStatus = Status as BVCStatus;
            if (bvcStatus != null)
                bvcStatus.ScanMode = ScanMode;

            UpdateStatus(false);

            return true;
        }

        /// <summary>
        /// The base fills the status structure in every case, but this method returns false when
        /// Status is not a BVCStatus.
        /// </summary>
        protected override bool PopulateStatusStruct(out DCStatus status)
        {
            base.PopulateStatusStruct(out status);

            var bvcStatus = Status as BVCStatus;
            if (bvcStatus != null)
            {
                lock (LockObject)
                {
                    bvcStatus.ScanMode = ScanMode;
                }
                return true;
            }
            return false;
        }
    }
}
