namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LD_LaserSettings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LD_LaserSettings
    {
        /// <summary>
        /// The w a_ calib factor.
        /// </summary>
        public float waCalibFactor;

        /// <summary>
        /// The polarity.
        /// </summary>
        public LD_POLARITY polarity;

        /// <summary>
        /// The unused.
        /// </summary>
        public ushort unused;
    }
}
