/*
 * Holds a strain gauge channel's state: eight flags, each a bit of the status word that StatusBase
 * keeps through IsSet and Set, plus Reading and CalibrationCoefficient. StrainGaugeSimulator
 * copies the two values beside the status word into the structs it stores.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class StrainGaugeStatus : StatusBase
    {
        /// <summary>
        /// Channel enable and active use the two high bits, the three display modes use 0x1000 to
        /// 0x4000, and zeroed, zeroing and OK sit in the low byte.
        /// </summary>
        private const uint ChannelEnabledMask = 0x80000000;
        private const uint ActiveMask = 0x20000000;
        private const uint PositionMask = 0x1000;
        private const uint VoltageMask = 0x2000;
        private const uint ForceMask = 0x4000;
        private const uint ZeroedMask = 0x10;
        private const uint ZeroingMask = 0x20;
        private const uint OKMask = 0x01;


        public bool ChannelEnabled { get { return IsSet(ChannelEnabledMask); } set { Set(ChannelEnabledMask, value); } }
        public bool IsActive { get { return IsSet(ActiveMask); } set { Set(ActiveMask, value); } }
        public bool IsPositionMode { get { return IsSet(PositionMask); } set { Set(PositionMask, value); } }
        public bool IsVoltageMode { get { return IsSet(VoltageMask); } set { Set(VoltageMask, value); } }
        public bool IsForceMode { get { return IsSet(ForceMask); } set { Set(ForceMask, value); } }
        public bool IsZeroed { get { return IsSet(ZeroedMask); } set { Set(ZeroedMask, value); } }
        public bool IsZeroing { get { return IsSet(ZeroingMask); } set { Set(ZeroingMask, value); } }
        public bool IsOK { get { return IsSet(OKMask); } set { Set(OKMask, value); } }

        public Int16 Reading { get; set; }
        public UInt16 CalibrationCoefficient { get; set; }

        public StrainGaugeStatus()
            : base()
        {
            // Default initial values... dodgy hardcodery
            ChannelEnabled = true;
            // The flags set true here are 0x80000000, 0x20000000, 0x2000 and 0x01, which together
            // give 0xA0002001.
            IsActive = true;
            IsVoltageMode = true;
            IsPositionMode = false;
            IsForceMode = false;
            IsZeroed = false;
            IsZeroing = false;
            IsOK = true;
        }
    }
}
