/*
 * Two direction values; 0 is not a named member.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public enum MotorDirection
    {
        Forward = 1,
        Backward = 2,
    }
}
