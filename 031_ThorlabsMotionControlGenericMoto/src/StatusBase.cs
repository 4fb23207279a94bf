using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// The Status class is a read-only class that represents the current state of the a device. 
    /// It is a mirror class to the native class MotorStatus.
    /// </summary>
    public abstract partial class StatusBase
    {
        protected PositionInfoStruct _positionInfo;
        protected UInt32 _status;

        /// <summary>
        /// Copies another status object to this one.
        /// </summary>
        /// <param name="status"></param>
        public StatusBase(StatusBase status)
        {
            _status = status._status;
            // A deep copy of the position info, so the two status objects never share position
            // state.
            _positionInfo = new PositionInfoStruct(status._positionInfo);
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state.
        /// </summary>
        public StatusBase()
        {
            _status = 0;
            _positionInfo = new PositionInfoStruct();
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(StatusBase status)
        {
            // A null argument gives false. The position info is compared field by field, not by
            // reference.
            if (status != null && status._status == _status && _positionInfo.op_Equality(status._positionInfo))
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(StatusBase status)
        {
            return !(op_Equality(status));
        }

        /// <summary>
        /// This is the status bits returned as an integer so that it mirrors the STATUS_BITS type defined in the genmotor module.
        /// </summary>
        public UInt32 Status { get { return _status; } }

        /// <summary>
        /// This is the position read at the plug of the motor taking in to account hardware and software limits but no backlash or missed steps.
        /// </summary>
        public PositionInfoStruct PositionInfo
        {
            // This returns a fresh copy on each call, so callers cannot change this snapshot's
            // position info.
            get { return new PositionInfoStruct(_positionInfo); }
        }

        /// <summary>
        /// This is the position read at the plug of the motor taking in to account hardware and software limits but no backlash or missed steps.
        /// </summary>
        public Int64 Position
        {
            // This reads from the position info directly, without the copy that the PositionInfo
            // property makes.
            get { return _positionInfo.Position; }
        }

        /// <summary>
        /// This is a flag indicating the motor is enabled and under closed loop control. A motor is enabled when any move command is issued and will remain enabled for the time in milliseconds set in the MOT_MOTORSTATUS_UPDATE message for DC Servo motors and displayed in the motor IO panel. Other control messages may disable the motor prior to this timeout.
        /// </summary>
        unsafe public bool IsEnabled
        {
            // This is bit 31. The shift leaves only that bit, so no mask is needed.
            get { return (Convert.ToBoolean(_status >> 31) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is moving either forwards or backwards as a result of jogging or motor move home commands.
        /// </summary>
        unsafe public bool IsInMotion
        {
            // The mask 0x2F0 covers bits 4 to 7 and bit 9, which are moving, jogging and homing.
            // Bit 8 is left out.
            get { return ((_status & 0x000002F0u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is jogging in either the forward or reverse direction.
        /// </summary>
        unsafe public bool IsJogging
        {
            // The mask 0xC0 covers bits 6 and 7, the forward and reverse jog.
            get { return ((_status & 0x000000C0u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is jogging in the forward direction.
        /// </summary>
        unsafe public bool IsJoggingForward
        {
            get { return (Convert.ToBoolean((_status >> 6) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is jogging in the reverse direction.
        /// </summary>
        unsafe public bool IsJoggingBackward
        {
            get { return (Convert.ToBoolean((_status >> 7) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is moving forward in response to a move absolute or relative command in the forward direction.
        /// </summary>
        unsafe public bool IsMovingForward
        {
            get { return (Convert.ToBoolean((_status >> 4) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is is moving reverse in response to a move absolute or relative command in the reverse direction.
        /// </summary>
        unsafe public bool IsMovingBackward
        {
            get { return (Convert.ToBoolean((_status >> 5) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is moving in response to a move command.
        /// </summary>
        unsafe public bool IsMoving
        {
            // The mask 0x30 covers bits 4 and 5, a forward or reverse move.
            get { return ((_status & 0x00000030u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is homing.
        /// </summary>
        unsafe public bool IsHoming
        {
            // The value is bit 9 (mask 0x00000200).
            get { return (Convert.ToBoolean((_status >> 9) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor has been homed. The home status is cleared whenever the motor is powered down if a DC servo.
        /// </summary>
        unsafe public bool IsHomed
        {
            // The value is bit 10 (mask 0x00000400).
            get { return (Convert.ToBoolean((_status >> 10) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating that the motor has reached either the positive travel move limit or the positive software limit if this has been set.
        /// </summary>
        unsafe public bool IsAtForwardHWLimit
        {
            get { return (Convert.ToBoolean((_status >> 1) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating that the motor has reached either the reverse travel move limit or the negative software limit if this has been set.
        /// </summary>
        unsafe public bool IsAtBackwardHWLimit
        {
            get { return (Convert.ToBoolean((_status & 0x00000001u) != 0 ? true : false)); }
        }

        /// <summary>
        /// This is a flag indicating the motor is at either end of the travel.
        /// </summary>
        unsafe public bool IsAtHWLimit
        {
            get { return ((_status & 0x00000003u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is a virtual flags indicating there is a error.
        /// </summary>
        unsafe public virtual bool IsError
        {
            // The base type reports no error. Subtypes override this with their own error bits.
            get { return false; }
        }
    }
}
