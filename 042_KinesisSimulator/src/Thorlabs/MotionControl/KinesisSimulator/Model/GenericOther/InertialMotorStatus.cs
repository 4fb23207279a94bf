/*
 * Holds a packed four-channel status snapshot for an inertial motor. The default constructor
 * stores the channel IDs from InertialMotorSimulator.IndextoID for indexes 1 to 4 and zeroes the
 * positions and encoders. The other constructor wraps an existing snapshot. GetChannel copies one
 * channel's fields into a single-channel structure and maps the stored ID back to an index with
 * IDtoIndex. With Pack = 1 the fields carry no padding: each channel group takes 14 bytes (2 + 4 +
 * 4 + 4), and the whole snapshot takes 56.
 */
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class InertialMotorStatus : StatusBase
    {
        #region Constructors

        public InertialMotorStatus()
        {
            // The StatusBits fields are not set here and stay at 0.
            _status.Channel1 = InertialMotorSimulator.IndextoID(1);
            _status.Encoder1 = 0;
            _status.Position1 = 0;

            _status.Channel2 = InertialMotorSimulator.IndextoID(2);
            _status.Encoder2 = 0;
            _status.Position2 = 0;

            _status.Channel3 = InertialMotorSimulator.IndextoID(3);
            _status.Encoder3 = 0;
            _status.Position3 = 0;

            _status.Channel4 = InertialMotorSimulator.IndextoID(4);
            _status.Encoder4 = 0;
            _status.Position4 = 0;


        }

        #endregion // Constructors
        #region Public Properties

        /// <summary>
        /// ChannelStatus is a struct, so this returns a copy; changing the returned value does not
        /// alter the stored snapshot.
        /// </summary>
        public ChannelStatus Data
        { get {return _status;} }
        #endregion // Public Properties

        #region Structures


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ChannelStatus
        {
            public short Channel1;
            public int Position1;
            public int Encoder1;
            public uint StatusBits1;

            public short Channel2;
            public int Position2;
            public int Encoder2;
            public uint StatusBits2;

            public short Channel3;
            public int Position3;
            public int Encoder3;
            public uint StatusBits3;

            public short Channel4;
            public int Position4;
            public int Encoder4;
            public uint StatusBits4;
        }

        /// <summary>
        /// Has the same field order and 14-byte packed size as one channel group of ChannelStatus.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ChannelStatusChannel
        {
            public short Channel;
            public int Position;
            public int Encoder;
            public uint StatusBits;
        }



        
        /// <summary>
        /// Any channel outside 1 to 4, including 0, falls back to channel 1. The returned Channel
        /// field holds the result of IDtoIndex rather than the stored ID.
        /// </summary>
        public static ChannelStatusChannel GetChannel(ChannelStatus status, byte channel)
        {
            // Every branch assigns all four fields, so the local is definitely assigned before it
            // is returned.
            ChannelStatusChannel chanStatus;

            switch(channel)
            {
                case 1:
                    chanStatus.Channel = InertialMotorSimulator.IDtoIndex((byte)status.Channel1);
                    chanStatus.StatusBits = status.StatusBits1;
                    chanStatus.Encoder = status.Encoder1;
                    chanStatus.Position = status.Position1;
                    break;
                case 2:
                    chanStatus.Channel = InertialMotorSimulator.IDtoIndex((byte)status.Channel2);
                    chanStatus.StatusBits = status.StatusBits2;
                    chanStatus.Encoder = status.Encoder2;
                    chanStatus.Position = status.Position2;
                    break;
                case 3:
                    chanStatus.Channel = InertialMotorSimulator.IDtoIndex((byte)status.Channel3);
                    chanStatus.StatusBits = status.StatusBits3;
                    chanStatus.Encoder = status.Encoder3;
                    chanStatus.Position = status.Position3;
                    break;
                case 4:
                    chanStatus.Channel = InertialMotorSimulator.IDtoIndex((byte)status.Channel4);
                    chanStatus.StatusBits = status.StatusBits4;
                    chanStatus.Encoder = status.Encoder4;
                    chanStatus.Position = status.Position4;
                    break;
                default:
                    chanStatus.Channel = InertialMotorSimulator.IDtoIndex((byte)status.Channel1);
                    chanStatus.StatusBits = status.StatusBits1;
                    chanStatus.Encoder = status.Encoder1;
                    chanStatus.Position = status.Position1;
                    break;
            }

            return chanStatus;            
        }
        #endregion // Structures

        #region Constructors

        /// <summary>
        /// Stores the given snapshot unchanged, including its channel IDs and status bits.
        /// </summary>
        public InertialMotorStatus(InertialMotorStatus.ChannelStatus status) 
        {
            _status = status;
        }

        #endregion


        /// <summary>
        /// Readonly, so it can be set only in the constructors.
        /// </summary>
        private readonly ChannelStatus _status;
    }

}
