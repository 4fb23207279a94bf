using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Represents the status bits of a DC motor
    /// </summary>
    public class DCMotorStatus : MotorStatus
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DCMotorStatus"/> class.
        /// </summary>
        public DCMotorStatus()
        {

        }

        #endregion

        #region Bit Masks
        /// <summary>
        /// Bit positions of DC-specific flags within the shared status word held by MotorStatus.
        /// </summary>
        private const uint TrackingMask = 0x00001000;
        private const uint SettledMask = 0x00002000;
        private const uint MotorCurrentLimitMask = 0x01000000;
        #endregion

        #region Public Properties

        /// <summary>
        /// Tracking status of the controller.
        /// ON  =   The controller is tracking under closed loop conditions.
        /// OFF =   The controller is not tracking.
        /// </summary>
        public bool Tracking
        {
            get => IsSet(TrackingMask);
            set => Set(TrackingMask, value);
        }

        /// <summary>
        /// Synchronisation status of the controller.
        /// ON  =   The controller is in a settled state.
        /// OFF =   The controller is not settled.
        /// </summary>
        public bool Settled
        {
            get => IsSet(SettledMask);
            set => Set(SettledMask, value);
        }

        /// <summary>
        /// Current state of the current limit comparator.
        /// ON  =   The motor driver has reached it's activation current threshold.
        /// OFF =   The motor driver is operating normally.
        /// </summary>
        public bool MotorCurrentLimit
        {
            get => IsSet(MotorCurrentLimitMask);
            set => Set(MotorCurrentLimitMask, value);
        }

        /// <summary>
        /// Velocity is kept in device units as a short, and is not part of the status bit word.
        /// </summary>
        public short Velocity { get; set; }

        #endregion
    }

    /// <summary>
    /// Represents the status bits of a Benchtop Voice Coil
    /// </summary>
    public class BVCStatus : DCMotorStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BVCStatus"/> class.
        /// </summary>
        public BVCStatus()
        {

        }

        /// <summary>
        /// The scan mode bit exists only in the benchtop voice coil status word.
        /// </summary>
        private const uint ScanModeMask = 0x00000800;

        public bool ScanMode
        {
            get => IsSet(ScanModeMask);
            set => Set(ScanModeMask, value);
        }
    }

    /// <summary>
    /// Represents a DC status with additional fields
    /// </summary>
    public class ExtendedDCStatus : DCMotorStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDCStatus"/> class.
        /// </summary>
        public ExtendedDCStatus()
        {
            // An extended status reports a connected motor from construction onward until
            // something clears the bit.
            Set(MotorConnectedMask, true);
        }

        private const uint MotorConnectedMask = 0x00000100;

        /// <summary>
        /// Represents the connection state to the motor. 
        /// True indicates the controller is connected to a motor and it is safe to enable the internal drive amplifier.
        /// False indicates the motor is not connected to the motor and it is unsafe to enable the internal drive amplifier.
        /// </summary>
        public bool MotorConnected
        {
            get => IsSet(MotorConnectedMask);
            set => Set(MotorConnectedMask, value);
        }
    }
}
