namespace Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters
{
    /// <summary>
    /// The proportional and integral terms of the closed loop.
    /// </summary>
    public class FeedbackLoopConstants
    {
        public short ProportionalTerm { get; set; }

        public short IntegralTerm { get; set; }
    }
}
