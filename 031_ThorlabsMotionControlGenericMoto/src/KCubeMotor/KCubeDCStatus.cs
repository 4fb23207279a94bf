using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    /// <summary>
    /// This is a DC status that carries both velocity and motor current. It has no constructor that
    /// takes a native struct, so the values only come from copying or from the defaults.
    /// </summary>
    public class KCubeDCStatus : StatusBase, IDCStatus
    {
        private short _velocity;
        private short _motorCurrent;

        /// <summary>
        /// Copies another KCubeDCStatus to this one.
        /// </summary>
        /// <param name="status"></param>
        public KCubeDCStatus(KCubeDCStatus status)
            : base(status)
        {
            _velocity = status._velocity;
            // The copy reads through the virtual MotorCurrent property, so an override on the
            // source changes what is copied, unlike the velocity copied beside it.
            _motorCurrent = status.MotorCurrent;
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state. 
        /// </summary>
        public KCubeDCStatus()
        {
            // Motor current is not assigned here and keeps the field default of 0.
            _velocity = 0;
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(KCubeDCStatus status)
        {
            // A null argument gives false. Equality also needs both velocity and motor current to
            // match.
            if (status != null && base.op_Equality(status) && status._velocity == _velocity && status._motorCurrent == _motorCurrent)
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(KCubeDCStatus status)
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
        /// The motor must be disabled and the error cleared before resuming closed loop operation - remote clients should monitor this flag.
        /// Usually caused by trying to drive the motor too hard (moving too fast), or from trying to move past a travel constraint (like a rotation stop or gentry limit). 
        /// </summary>
        unsafe public virtual bool IsCurrentLimitError
        {
            // The value is bit 24 (mask 0x01000000).
            get { return ((Convert.ToBoolean((_status >> 24) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating there is a error.
        /// </summary>
        unsafe public override bool IsError
        {
            // The mask 0x01004000 is bits 24 and 14: the current limit or the position error.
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

        /// <summary>
        /// This is the motor current. Units are in mA
        /// </summary>
        public virtual short MotorCurrent
        {
            get { return _motorCurrent; }
        }
    }
}
