namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LS_LaserPower.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LS_LaserPower
    {
        /// <summary>
        /// The current.
        /// </summary>
        public ushort current;

        /// <summary>
        /// The power.
        /// </summary>
        public ushort power;
    }
}
