namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// the LA_Laser display
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LA_LaserDisplay
    {
        /// <summary>
        /// The intensity of the laser indicator in arbitrary units -may show TEC current, laser diode current or photodiode current.
        /// </summary>
        public ushort displayIntensity;

        /// <summary>
        /// The display units for the laser controller'S intensity display
        /// </summary>
        public LS_DisplayUnits displayUnits;

        /// <summary>
        /// The unused.
        /// </summary>
        public ushort unused;
    }
}
