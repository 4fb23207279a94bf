namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Device type IDs, addresses and header values the single-channel devices name.
    /// </summary>
    public static partial class DeviceConstants
    {
        /// <summary>
        /// Header hardware type of the motor controllers (the K-Cube motors use the same 16).
        /// </summary>
        public const ushort HW_TYPE_LINEAR = 16;

        public enum DeviceTypeIDs
        {
            T_CUBE_BRUSHLESS_MOTOR = 67,
            T_CUBE_DC_SERVO = 83,
            LONGTRAVELSTAGE = 45,
            LABJACK_490 = 46
        }

        /// <summary>
        /// The controller answers on the unit address 0x50 and its motor on the first bay, 0x21.
        /// </summary>
        public enum IDConstants : byte
        {
            CHANNEL_1 = 0x21,
            SOURCE_PC = 0x50
        }

        public enum NumMotors
        {
            SINGLE_CHANNEL = 1
        }

        public enum NumChannels : ushort
        {
            SINGLE_CHANNEL = 1
        }

        public enum StageID
        {
            DEFAULT_STAGE_ID = 0,
            GENERIC_BRUSHLESS_MOTOR_ID = 1
        }

        /// <summary>
        /// Bits of the synchronised move channel map, one per channel.
        /// </summary>
        public enum ChannelsEnabledBits : ushort
        {
            Channel1Enabled = 0x01,
            Channel2Enabled = 0x02,
            Channel3Enabled = 0x04
        }
    }
}
