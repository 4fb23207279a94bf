/*
 * Models the status of a two-position flipper channel as a set of boolean flags over one inherited
 * status word, plus a separate integer position. Each flag property passes its own mask constant
 * to the inherited IsSet and Set helpers, so reading or writing a flag touches only that mask's
 * bit. The copy constructor lets a caller take a snapshot of another instance.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class FilterFlipperStatus : StatusBase
    {
        /// <summary>
        /// The forward limit uses bit 1 (0x2) and the reverse limit bit 0 (0x1), so the reverse
        /// flag is the lower bit. Motion flags sit at 0x10 to 0x80, homing at 0x200 and homed at
        /// 0x400. Bit 0x100 has no property here, and a bit with no property can only be changed by
        /// writing the whole Status word.
        /// </summary>
        private const uint ForwardHardwareLimitMask = 0x00000002;
        private const uint ReverseHardwareLimitMask = 0x00000001;
        private const uint InMotionMovingForwardMask = 0x00000010;
        private const uint InMotionMovingReverseMask = 0x00000020;
        private const uint InMotionJoggingForwardMask = 0x00000040;
        private const uint InMotionJoggingReverseMask = 0x00000080;
        private const uint InMotionHomingMask = 0x00000200;
        private const uint InMotionHomedMask = 0x00000400;
        private const uint MotionErrorMask = 0x00004000;

        /// <summary>
        /// The channel-enabled flag is the top bit of the 32-bit word, 0x80000000, and is kept
        /// apart from the motion and limit flags in the low bits.
        /// </summary>
        private const uint ChannelEnabledMask = 0x80000000;

        /// <summary>
        /// No flag is set here, so a new instance starts with whatever the base constructor leaves
        /// in Status.
        /// </summary>
        public FilterFlipperStatus() : base() {}

        /// <summary>
        /// Copies both the position and the whole status word, so every flag property of the new
        /// instance reads the same as in the source.
        /// </summary>
        public FilterFlipperStatus(FilterFlipperStatus source)
        {
            this.Position = source.Position;
            this.Status = source.Status;
        }

        #region properties

        public bool ForwardHardwareLimit
        {
            get
            {
                return IsSet(ForwardHardwareLimitMask);
            }
            set
            {
                Set(ForwardHardwareLimitMask, value);
            }
        }

        public bool ReverseHardwareLimit
        {
            get
            {
                return IsSet(ReverseHardwareLimitMask);
            }
            set
            {
                Set(ReverseHardwareLimitMask, value);
            }
        }

        public bool InMotionMovingForward
        {
            get
            {
                return IsSet(InMotionMovingForwardMask);
            }
            set
            {
                Set(InMotionMovingForwardMask, value);
            }
        }

        public bool InMotionMovingReverse
        {
            get
            {
                return IsSet(InMotionMovingReverseMask);
            }
            set
            {
                Set(InMotionMovingReverseMask, value);
            }
        }

        public bool InMotionJoggingForward
        {
            get
            {
                return IsSet(InMotionJoggingForwardMask);
            }
            set
            {
                Set(InMotionJoggingForwardMask, value);
            }
        }

        public bool InMotionJoggingReverse
        {
            get
            {
                return IsSet(InMotionJoggingReverseMask);
            }
            set
            {
                Set(InMotionJoggingReverseMask, value);
            }
        }

        public bool InMotionHoming
        {
            get
            {
                return IsSet(InMotionHomingMask);
            }
            set
            {
                Set(InMotionHomingMask, value);
            }
        }

        public bool InMotionHomed
        {
            get
            {
                return IsSet(InMotionHomedMask);
            }
            set
            {
                Set(InMotionHomedMask, value);
            }
        }

        public bool MotionError
        {
            get
            {
                return IsSet(MotionErrorMask);
            }
            set
            {
                Set(MotionErrorMask, value);
            }
        }

        public bool ChannelEnabled
        {
            get
            {
                return IsSet(ChannelEnabledMask);
            }
            set
            {
                Set(ChannelEnabledMask, value);
            }
        }

        /// <summary>
        /// The position is a separate auto-property and is not encoded in the Status bit word.
        /// </summary>
        public int Position {
            get;set;
        }

        #endregion

    }

}
