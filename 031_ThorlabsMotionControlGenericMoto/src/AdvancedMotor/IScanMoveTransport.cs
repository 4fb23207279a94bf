/*
 * Splits scan move support into two interfaces: one pushes scan move parameters in real or device
 * units, the other starts and stops the scan.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

    public interface ISetScanMoveParams
    {
        void SetScanMoveParams(ScanMoveParameters parameters);
        void SetScanMoveParams_DeviceUnit(ScanMoveParameters_DeviceUnit parameters);
    }

    public interface IScanMoveTransport
    {
        #region Scan Move
        // Scan Move

        void StartScanMove();

        void StopScanMove();

        #endregion
    }
}
