namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The KLA_TrigPolarity.
    /// </summary>
    public enum KLA_TrigPolarity : short
    {
        
        /// <summary>
        /// The kls_ trig pol_ high.
        /// </summary>
        KLS_TrigPol_High = 1, 

        /// <summary>
        /// The kls_ trig pol_ low.
        /// </summary>
        KLS_TrigPol_Low = 2
    }
}
