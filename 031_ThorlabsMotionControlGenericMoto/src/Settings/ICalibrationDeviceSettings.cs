/*
 * Exposes a device's calibration settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface ICalibrationDeviceSettings
    {
        CalibrationSettings Calibration { get; }
    }
}
