using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// The Status class is a read-only class that represents the current state of the a device. 
    /// It is a mirror class to the native class MotorStatus.
    /// </summary>
    public partial class DCStatus : StatusBase, IDCStatus
    {
        /// <summary>
        /// This is only set by the copy and default constructors shown, so it stays 0 unless it is
        /// copied from another instance.
        /// </summary>
        private short _velocity;

        /// <summary>
        /// Copies another DCStatus to this one.
        /// </summary>
        /// <param name="status"></param>
        public DCStatus(DCStatus status)
            : base(status)
        {
            // This copies the velocity field directly. The base constructor has already copied the
            // status bits and taken its own copy of the position info.
            _velocity = status._velocity;
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state. 
        /// </summary>
        public DCStatus()
        {
            _velocity = 0;
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(DCStatus status)
        {
            // A null argument gives false. Both the status bits and the position info must match,
            // as well as the velocity.
            if (status != null && base.op_Equality(status) && status._velocity == _velocity)
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(DCStatus status)
        {
            // This returns true for null.
            return !(op_Equality(status));
        }

        /// <summary>
        /// This is the top speed read at the plug of the motor. Units are in Device Unit/s
        /// </summary>
        public virtual short Velocity
        {
            get { return _velocity; }
        }

        /// <summary>
        /// This is the flag indicating position error.
        /// The DC motor driver chip has not reached its destination position, and has stopped trying. Check the encoder fault flag.
        /// </summary>
        unsafe public virtual bool IsPositionError
        {
            // The value is bit 14 (mask 0x00004000).
            get { return ((Convert.ToBoolean((_status >> 14) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating current fault (energy overload protection).
        /// The DC motor driver chip has detected an overcurrent and had to shutdown.
        /// </summary>
        unsafe public virtual bool IsCurrentLimitError
        {
            // The value is bit 24 (mask 0x01000000).
            get { return ((Convert.ToBoolean((_status >> 24) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This a flag indicating there is a error.
        /// </summary>
        unsafe public override bool IsError
        {
            // The mask 0x01004000 is bits 24 and 14, so this is true when either the current limit
            // or the position error flag is set.
            get { return ((_status & 0x01004000u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating the motor is tracking.
        /// This means the motor is chasing the latest limit switch update.
        /// </summary>
        unsafe public virtual bool IsTracking
        {
            // The value is bit 12 (mask 0x00001000).
            get { return ((Convert.ToBoolean((_status >> 12) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating the settled position (target position reached).
        /// The DC motor driver chip has reached its destination position within the position deadband.
        /// </summary>
        unsafe public virtual bool IsSettled
        {
            // The value is bit 13 (mask 0x00002000).
            get { return ((Convert.ToBoolean((_status >> 13) & 0x00000001)) ? true : false); }
        }
    }
}
