namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LD_LaserReading.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LD_LaserReading
    {
        /// <summary>
        /// The actual current.
        /// </summary>
        public short actualCurrent;

        /// <summary>
        /// The photo current.
        /// </summary>
        public short photoCurrent;

        /// <summary>
        /// The laser voltage.
        /// </summary>
        public short laserVoltage;
    }
}
