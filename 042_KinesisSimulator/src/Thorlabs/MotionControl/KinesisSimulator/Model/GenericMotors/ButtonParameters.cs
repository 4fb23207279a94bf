using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Values run 0 to 2. The enum is backed by short, so Mode takes 2 bytes.
    /// </summary>
    public enum ButtonModes : short
    {
        ButtonModeUndefined = 0x0000,       /* Mode isn't specified */
        JogMode = 0x0001,                  /* Device is able to perform jog forward/backward steps by pressing of buttons */
        Preset = 0x0002                    /* Device is able to move between two pre-defined positions by pressing of buttons */
    }

    /// <summary>
    /// 14 bytes with Pack = 1: Mode at 0, Position1 at 2, Position2 at 6, TimeOut at 10 and Unused
    /// at 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct ButtonParameters
    {
        public ButtonModes Mode;      /* Button mode */
        public Int32 Position1;         /* Preset position #1 (or jog step size) in device units */
        public Int32 Position2;         /* Preset position #2 in device units */
        public Int16 TimeOut;           /* Mode (recall from memory,set to defaults) activated by long press */
        public Int16 Unused;            /* Unused and must appear for static code complier to lign up with C code */
    }
}
