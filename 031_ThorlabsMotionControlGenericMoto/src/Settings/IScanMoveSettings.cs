/*
 * Exposes scan move settings through a single read-only ScanMove property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IScanMoveSettings
    {
        ScanMoveSettings ScanMove { get; }
    }
}
