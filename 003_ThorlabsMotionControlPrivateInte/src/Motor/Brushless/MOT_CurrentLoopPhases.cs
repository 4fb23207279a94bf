namespace Thorlabs.MotionControl.PrivateInternal.Motor.Brushless
{
     /// <summary>
     /// Major loop phases of motor.
     /// </summary>
    public enum MOT_CurrentLoopPhases : short
     {
        /// <summary>
        /// Stored as short values, starting from 0.
        /// </summary>
        MOT_PhaseA = 0,
        MOT_PhaseB = 1,
        MOT_PhaseAB = 2
     }
}
