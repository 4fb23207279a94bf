namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The kls_ operational mode params.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KLS_OPModeParams
    {
        /// <summary>
        /// The OP mode.
        /// </summary>
        public KLS_OpMode mode;

        /// <summary>
        /// The reserved.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string reserved;
    }
}
