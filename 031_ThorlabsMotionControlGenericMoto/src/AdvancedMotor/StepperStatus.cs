using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// The Status class is a read-only class that represents the current state of the a device. 
    /// It is a mirror class to the native class MotorStatus.
    /// </summary>
    public class StepperStatus : StatusBase, IStepperStatus
    {
        private int _encoder;

        /// <summary>
        /// The base constructor reads the leading fields through the cast, so StepperStatusStruct
        /// must start with the MotorStatusStruct layout.
        /// </summary>
        unsafe public StepperStatus(StepperStatusStruct* status)
            : base((MotorStatusStruct*)status)
        {
            _encoder = status->Encoder;
        }

        /// <summary>
        /// Copies another StepperStatus to this one.
        /// </summary>
        /// <param name="status"></param>
        public StepperStatus(StepperStatus status)
            : base(status)
        {
            // The encoder count is copied. The base constructor has already copied the status bits
            // and position info.
            _encoder = status._encoder;
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state. 
        /// </summary>
        public StepperStatus()
        {
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(StepperStatus status)
        {
            // A null argument gives false. The status bits, position info and encoder count must
            // all match.
            if (status != null && base.op_Equality(status) && status._encoder == _encoder)
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(StepperStatus status)
        {
            // This returns true for null.
            return !(op_Equality(status));
        }

        /// <summary>
        /// This us a flag indicating the motor has reached either the positive travel move limit or the positive software limit if this has been set.
        /// </summary>
        unsafe public virtual bool IsAtForwardSWLimit
        {
            // This is bit 1, the same bit that StatusBase.IsAtForwardHWLimit reads, so the
            // software and hardware limit flags always agree.
            get { return (Convert.ToBoolean((_status >> 1) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor has reached either the reverse travel move limit or the negative software limit if this has been set.
        /// </summary>
        unsafe public virtual bool IsAtBackwardSWLimit
        {
            // This is bit 0, shared with StatusBase.IsAtBackwardHWLimit.
            get { return (Convert.ToBoolean(_status & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is at either end of the travel.
        /// </summary>
        unsafe public virtual bool IsAtSWLimit
        {
            // The mask 0x3 covers bits 0 and 1, so this is true at either limit. It always equals
            // IsAtHWLimit.
            get { return ((_status & 0x00000003u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating that a motor has been plugged in to the controller.
        /// It has been set to connected.
        /// </summary>
        unsafe public virtual bool IsMotorConnected
        {
            // The value is bit 8 (mask 0x00000100).
            get { return (Convert.ToBoolean((_status >> 8) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This bit applies to a system with interlock switch.
        /// When the interlock door is open - the default position of the switch - the motors are disabled and any atempt to start a move or to
        /// enable a motor will fail.
        /// </summary>
        unsafe public virtual bool IsInterlocked
        {
            // The value is bit 12, which the DC status types read as IsTracking.
            get { return (Convert.ToBoolean((_status >> 12) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flags indicating there is a error. It is when the encoder is selected as step counter but it has failed to work.
        /// </summary>
        unsafe public override bool IsError
        {
            // The mask 0x40000000 is bit 30, the only bit this type treats as an error.
            get { return ((_status & 0x40000000u) != 0 ? true : false); }
        }

        /// <summary>
        /// This is the encorder count. Units are in Encorder Unit.
        /// </summary>
        public virtual int Encoder
        {
            get { return _encoder; }
        }
    }
}
