namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The KLA_TrigIOParams.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KLA_TrigIOParams
    {
        
        /// <summary>
        /// The mode 1.
        /// </summary>
        public KLA_TriggerMode mode1;

        /// <summary>
        /// The polarity 1.
        /// </summary>
        public KLA_TrigPolarity polarity1;

        /// <summary>
        /// The reserved 1.
        /// </summary>
        public short reserved1;

        /// <summary>
        /// The mode 2.
        /// </summary>
        public KLA_TriggerMode mode2;

        /// <summary>
        /// The polarity 2.
        /// </summary>
        public KLA_TrigPolarity polarity2;

        /// <summary>
        /// The reserved 2.
        /// </summary>
        public short reserved2;
    }
}
