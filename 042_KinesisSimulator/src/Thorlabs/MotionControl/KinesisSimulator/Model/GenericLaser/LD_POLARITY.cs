namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The LD_POLARITY.
    /// </summary>
    public enum LD_POLARITY : short
    {
        /// <summary>
        /// The l d_ cathode grounded.
        /// </summary>
        LD_CathodeGrounded = 1, 

        /// <summary>
        /// The l d_ anode grounded.
        /// </summary>
        LD_AnodeGrounded = 2
    }
}
