/*
 * Gives named boolean views over a 32-bit motor status word whose bits are read and written
 * through StatusBase's IsSet and Set, plus a separate signed position value. Each property maps to
 * one fixed mask, so setting one flag leaves every other bit unchanged.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Only derived classes can create instances, because the constructor is protected.
    /// </summary>
    public class MotorStatus : StatusBase
    {
        /// <summary>
        /// Limit switches use the two lowest bits: bit 1 is forward and bit 0 is reverse.
        /// </summary>
        const UInt32 ForwardHardwareLimitMask = 0x00000002;
        const UInt32 ReverseHardwareLimitMask = 0x00000001;

        /// <summary>
        /// Bits 4 to 7 separate moving from jogging, each in both directions; bits 9 and 10 are
        /// homing and homed, bit 14 is motion error, and bit 31 marks the channel enabled.
        /// </summary>
        const UInt32 InMotionMovingForwardMask = 0x00000010;
        const UInt32 InMotionMovingReverseMask = 0x00000020;
        const UInt32 InMotionJoggingForwardMask = 0x00000040;
        const UInt32 InMotionJoggingReverseMask = 0x00000080;
        const UInt32 InMotionHomingMask = 0x00000200;
        const UInt32 InMotionHomedMask = 0x00000400;
        const UInt32 MotionErrorMask = 0x00004000;
        const UInt32 ChannelEnabledMask = 0x80000000;

        protected MotorStatus() { }

        public bool ForwardHardwareLimit { get { return IsSet(ForwardHardwareLimitMask); } set { Set(ForwardHardwareLimitMask, value); } }
        public bool ReverseHardwareLimit { get { return IsSet(ReverseHardwareLimitMask); } set { Set(ReverseHardwareLimitMask, value); } }

        public bool InMotionMovingForward { get { return IsSet(InMotionMovingForwardMask); } set { Set(InMotionMovingForwardMask, value); } }
        public bool InMotionMovingReverse { get { return IsSet(InMotionMovingReverseMask); } set { Set(InMotionMovingReverseMask, value); } }

        public bool InMotionJoggingForward { get { return IsSet(InMotionJoggingForwardMask); } set { Set(InMotionJoggingForwardMask, value); } }
        public bool InMotionJoggingReverse { get { return IsSet(InMotionJoggingReverseMask); } set { Set(InMotionJoggingReverseMask, value); } }

        public bool InMotionHoming { get { return IsSet(InMotionHomingMask); } set { Set(InMotionHomingMask, value); } }
        public bool InMotionHomed { get { return IsSet(InMotionHomedMask); } set { Set(InMotionHomedMask, value); } }

        public bool MotionError { get { return IsSet(MotionErrorMask); } set { Set(MotionErrorMask, value); } }

        public bool ChannelEnabled { get { return IsSet(ChannelEnabledMask); } set { Set(ChannelEnabledMask, value); } }


        /// <summary>
        /// Position is held as its own integer and is not packed into the status bit word.
        /// </summary>
        public Int32 Position { get; set; }
    }
}
