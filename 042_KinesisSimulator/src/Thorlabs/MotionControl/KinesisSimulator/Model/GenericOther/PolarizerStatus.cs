/*
 * Holds the simulated status of a three-channel device, one record for each key from 1 to 3, and
 * turns a chosen channel into bytes for a status reply. Each record keeps its channel number,
 * position, encoder count and a 32-bit status word inside one packed struct. Its boolean
 * properties read and write single bits of that word through masks. Callers fetch a record with
 * GetChannelStatus, change its fields or flags, then call ToBytes on the outer object, which
 * returns an empty array for keys outside the range instead of failing.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;


namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class PolarizerStatus : StatusBase
    {
        #region Fields


        /// <summary>
        /// Keyed by channel index 1 to 3. The constructors fill exactly these keys, and the copy
        /// constructor and ToBytes rely on no other keys existing.
        /// </summary>
        private readonly Dictionary<Int16, ChannelStatusChannel> _status = new Dictionary<Int16, ChannelStatusChannel>();
        #endregion Fields

        #region Constructors

        public PolarizerStatus()
        {
            _status[1] = new ChannelStatusChannel() { Channel = 1, Encoder =0, Position = 0, StatusBits = 0x00000000 };
            _status[2] = new ChannelStatusChannel() { Channel = 2, Encoder = 0, Position = 0, StatusBits = 0x00000000 };
            _status[3] = new ChannelStatusChannel() { Channel = 4, Encoder = 0, Position = 0, StatusBits = 0x00000000 };
        }

        /// <summary>
        /// Copies only keys 1 to 3, so the source must hold all three. The records are class
        /// instances, so the copy refers to the same records as the source, and a flag changed
        /// through one is seen through the other.
        /// </summary>
        public PolarizerStatus(PolarizerStatus source)
        {
            for (Int16 count = 1; count <= 3; count++)
            {
                _status[count] = source._status[count];
            }            
        }        

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Uses the dictionary indexer, so a channel outside 1 to 3 throws KeyNotFoundException
        /// rather than returning null. ToBytes is the guarded path.
        /// </summary>
        public ChannelStatusChannel GetChannelStatus(Int16 channel)
        {
             return _status[channel];
        }

        public byte[] ToBytes(Int16 channel)
        {
            // The range check keeps the indexer from throwing. For example, channel 0 or 4 yields
            // an empty array, not an exception.
            if (channel > 0 && channel <= 3)
            {
                return GetChannelStatus(channel).ToBytes();
            }
            return new byte[0];
        }

        #endregion Methods

        #region Nested Types

        public class ChannelStatusChannel
        {
            #region Fields

            // Forward Hardware Limit Switch is Active 
            private const uint ForwardHardwareLimitMask = 0x0002;

            // Reverse Hardware Limit Switch is Active 
            private const uint ReverseHardwareLimitMask = 0x0001;

            // Stage is MOVING in a FORWARD/POSITIVE direction
            private const uint InMotionMovingForwardMask = 0x0010;

            // Stage is MOVING in a BACKWARD/NEGATIVE direction
            private const uint InMotionMovingReverseMask = 0x0020;

            // Stage is JOGGING in a FORWARD/POSITIVE direction
            private const uint InMotionJoggingForwardMask = 0x0040;

            // Stage is JOGGING in a BACKWARD/NEGATIVE direction
            private const uint InMotionJoggingReverseMask = 0x0080;

            // Stage is HOMING
            private const uint InMotionHomingMask = 0x0200;

            // Stage has been HOMED
            private const uint InMotionHomedMask = 0x0400;

            // Servo is in an error condition due to excessive position error
            private const uint MotionErrorMask = 0x00004000;
            
            // Channel is Enabled
            private const uint ChannelEnabledMask = 0x80000000;

            /// <summary>
            /// Held as a struct field, not a property, so the property setters and bit helpers
            /// below change it in place rather than changing a copy.
            /// </summary>
            private Data _data;
            #endregion Fields

            #region Methods

            private void ClearBit(uint mask)
            {
                _data.StatusBits &= ~mask;
            }

            private bool IsSet(uint mask)
            {
                // Requires every bit in the mask to be set, and every mask here is a single bit,
                // so this is a plain bit test. For example, StatusBits 0x80000010 reads
                // ChannelEnabled and InMotionMovingForward as true and every other flag as false.
                return (_data.StatusBits & mask) == mask;
            }

            private void Set(uint mask, bool b)
            {
                // Setting ORs the mask in and clearing ANDs with its complement, so other bits are
                // untouched. For example, 0x80000000 with InMotionHoming set becomes 0x80000200.
                if (b)
                {
                    _data.StatusBits |= mask;
                }
                else
                {
                    _data.StatusBits &= ~mask;
                }
            }

            public byte[] ToBytes()
            {
                return Utilities.SerializeMessage(_data);
            }

            #endregion Methods

            #region Properties

            public Int16 Channel
            {
                get => _data.Channel;
                set => _data.Channel = value;
            }

            public int Position
            {
                get => _data.Position;
                set => _data.Position = value;
            }

            public int Encoder
            {
                get => _data.Encoder;
                set => _data.Encoder = value;
            }

            public uint StatusBits
            {
                get => _data.StatusBits;
                set => _data.StatusBits = value;
            }

            /// <summary>
            /// Each flag property maps to one mask bit through IsSet and Set, so writing one flag
            /// never changes another. Writing StatusBits directly replaces every flag at once.
            /// </summary>
            public bool ForwardHardwareLimit
            {
                get => IsSet(ForwardHardwareLimitMask);
                set => Set(ForwardHardwareLimitMask, value);
            }

            public bool ReverseHardwareLimit
            {
                get => IsSet(ReverseHardwareLimitMask);
                set => Set(ReverseHardwareLimitMask, value);
            }

            public bool InMotionMovingForward
            {
                get => IsSet(InMotionMovingForwardMask);
                set => Set(InMotionMovingForwardMask, value);
            }

            public bool InMotionMovingReverse
            {
                get => IsSet(InMotionMovingReverseMask);
                set => Set(InMotionMovingReverseMask, value);
            }

            public bool InMotionJoggingForward
            {
                get => IsSet(InMotionJoggingForwardMask);
                set => Set(InMotionJoggingForwardMask, value);
            }

            public bool InMotionJoggingReverse
            {
                get => IsSet(InMotionJoggingReverseMask);
                set => Set(InMotionJoggingReverseMask, value);
            }

            public bool InMotionHoming
            {
                get => IsSet(InMotionHomingMask);
                set => Set(InMotionHomingMask, value);
            }

            public bool InMotionHomed
            {
                get => IsSet(InMotionHomedMask);
                set => Set(InMotionHomedMask, value);
            }

            public bool MotionError
            {
                get => IsSet(MotionErrorMask);
                set => Set(MotionErrorMask, value);
            }

            public bool ChannelEnabled
            {
                get => IsSet(ChannelEnabledMask);
                set => Set(ChannelEnabledMask, value);
            }

            #endregion Properties
            #region Nested type: Data

            /// <summary>
            /// Sequential layout with Pack = 1 leaves no padding, so the fields sit in declared
            /// order in 2 + 4 + 4 + 4 = 14 bytes, and that struct is what ToBytes hands to the
            /// serializer.
            /// </summary>
            [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
            private struct Data
            {
                public Int16 Channel;
                public Int32 Position;
                public Int32 Encoder;
                public UInt32 StatusBits;
            }
            #endregion Nested type: Data
        }

        #endregion Nested Types
    }
}
