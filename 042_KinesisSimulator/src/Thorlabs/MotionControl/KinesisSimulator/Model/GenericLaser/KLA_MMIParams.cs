namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The kla_ mmi params.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KLA_MMIParams
    {
        
        /// <summary>
        /// The display intensity.
        /// </summary>
        public short displayIntensity;

        /// <summary>
        /// The reserved.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string reserved;
    }
}
