/*
 * Motor state codes with explicit, non-contiguous values.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public enum MotorStates
    {
        Idle = 0,
        Moving = 1,
        Homing = 3,
        Initializing = 32,
        Stopping = 64,
        Terminated = 16384,
        /// <summary>
        /// With no value given, this member takes 16385, one more than Terminated.
        /// </summary>
        NotReferenced,
    }
}
