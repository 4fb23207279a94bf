namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LD_LaserPower.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LD_LaserPower
    {
        /// <summary>
        /// The current.
        /// </summary>
        public ushort current;

        /// <summary>
        /// The power.
        /// </summary>
        public ushort power;

        /// <summary>
        /// The voltage.
        /// </summary>
        public ushort voltage;
    }
}
