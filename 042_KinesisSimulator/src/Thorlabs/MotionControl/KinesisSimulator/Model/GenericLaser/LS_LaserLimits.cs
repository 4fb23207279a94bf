namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The LS_LaserLimits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LS_LaserLimits
    {

        /// <summary>
        /// The max current.
        /// </summary>
        public ushort maxCurrent;

        /// <summary>
        /// The max power.
        /// </summary>
        public ushort maxPower;

        /// <summary>
        /// The wavelength.
        /// </summary>
        public ushort wavelength;
    }
}
