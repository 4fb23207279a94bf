/*
 * Declares 16-bit enums for laser trigger mode, trigger polarity and signal shape. It also
 * declares two structs with sequential layout and one-byte packing, so their fields sit at fixed
 * byte offsets when marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    public enum KLS_TriggerMode : short
    {
        KLS_Disabled = 0,
        KLS_Input = 1,
        KLS_ModulationTrigger = 2,
        KLS_SetPower = 3,
        KLS_Output = 10,
        KLS_LaserOn = 11,
        KLS_InterlockEnabled = 12,
        KLS_SetPointChange = 13,
        KLS_HighStability = 14,
        KLS_LowStability = 15
    }
    public enum KLS_TrigPolarity : short
    {
        KLS_TrigPol_High = 1,
        /// <summary>
        /// Takes the value 2, one above KLS_TrigPol_High.
        /// </summary>
        KLS_TrigPol_Low,
    }
    public enum KLS_SignalShape : short
    {
        KLS_Sine = 0,
        KLS_Triangle,
        KLS_Square
    }

    #region Structs

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KLS_MMIParams
    {
        public Int16 displayIntensity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public String reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KLS_TrigIOParams
    {
        /// <summary>
        /// Each enum here is backed by short, so all six fields are two bytes each and the packed
        /// struct is 12 bytes.
        /// </summary>
        public KLS_TriggerMode mode1; // Trigger one mode
        public KLS_TrigPolarity polarity1;
        public Int16 power1;
        public KLS_TriggerMode mode2; // Trigger two mode
        public KLS_TrigPolarity polarity2;
        public Int16 power2;
    }

    #endregion
}
