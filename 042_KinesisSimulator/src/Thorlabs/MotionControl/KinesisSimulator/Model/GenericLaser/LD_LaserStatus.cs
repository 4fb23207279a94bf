namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LD_LaserStatus.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LD_LaserStatus
    {
        /// <summary>
        /// The reading.
        /// </summary>
        public LD_LaserReading reading;

        /// <summary>
        /// The unused.
        /// </summary>
        public uint unused;

        /// <summary>
        /// The status.
        /// </summary>
        public uint status;
    }
}
