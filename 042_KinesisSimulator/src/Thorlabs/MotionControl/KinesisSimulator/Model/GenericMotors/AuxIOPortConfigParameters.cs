using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Backed by short, so Mode takes 2 bytes. There is no 0 entry, so a default struct holds an
    /// unnamed Mode.
    /// </summary>
    public enum AuxIOPortMode : short
    {
        MOD_AUXIOPORTMODE_SW = 1,
        MOD_AUXIOPORTMODE_ENC = 2
    }

    /// <summary>
    /// Three 2-byte fields make 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct AuxIOPortConfigParameters
    {
        public Int16 PortNo;        // Auxillary IO port ID (0=SW1, 1=SW2, 2=PC0, 3=PCI)
        public AuxIOPortMode Mode;        // mode of operation (basic SW or Encoder IO)
        public UInt16 SWState;      // switch state (0=0V, 1=5V)
    }
}
