/*
 * Exposes PID loop encoder settings through a single read-only property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IPIDLoopEncoderSettings
    {
        PIDLoopEncoderSettings PIDLoopEncoder { get; }
    }
}
