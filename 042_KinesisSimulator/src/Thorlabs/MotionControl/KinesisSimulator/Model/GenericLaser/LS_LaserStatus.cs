namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LS_LaserStatus.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LS_LaserStatus
    {
        /// <summary>
        /// The reading.
        /// </summary>
        public LS_LaserReading reading;

        /// <summary>
        /// The status.
        /// </summary>
        public uint status;
    }
}
