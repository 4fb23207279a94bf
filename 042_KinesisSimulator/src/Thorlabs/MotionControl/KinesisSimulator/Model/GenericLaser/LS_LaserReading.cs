namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LS_LaserReading.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LS_LaserReading
    {
        /// <summary>
        /// The actual current.
        /// </summary>
        public short actualCurrent;

        /// <summary>
        /// The laser power.
        /// </summary>
        public short laserPower;
    }
}
