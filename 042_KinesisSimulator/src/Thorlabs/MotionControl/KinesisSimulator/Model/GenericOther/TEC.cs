using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// Backed by short so that it fills two bytes in TEC_IOSettings.
    /// </summary>
    public enum TEC_DeviceTypes : short
    {
        [StringValue("Transducer")]
        TEC_Transducer = 0,

        [StringValue("20kOhm Thermistor")]
        TEC_Thermistor20 = 0x1,

        [StringValue("200kOhm Thermistor")]
        TEC_Thermistor200 = 0x2
    }

    /// <summary>
    /// Pack = 1 keeps the fields back to back with no padding, so the layout is 6 bytes: 2 for
    /// Intensity, 2 for the short-backed mode and 2 reserved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TEC_Display
    {
        public short Intensity;
        public TEC_DisplayModes DisplayMode;
        public short Reserved;
    }

    /// <summary>
    /// Backed by short so that it takes exactly two bytes inside TEC_Display; the values run 0 to 3
    /// in declaration order.
    /// </summary>
    public enum TEC_DisplayModes : short
    {
        TEC_DispTAct,              //TEC actual temperature
        TEC_DispTSet,              //TEC set temperature
        TEC_DispTDelta,            //TEC delta temperature
        TEC_DispITec               //TEC current
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TEC_Gain
    {
        public short PGain;        // PID proportional gain
        public short IGain;        // PID integral gain
        public short DGain;        // PID differential gain
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TEC_IOSettings
    {
        public TEC_DeviceTypes DeviceType;    // Thermistor type.
        public short CurrentLimit;          // Temperature controller current limit in ampere
    }
}
