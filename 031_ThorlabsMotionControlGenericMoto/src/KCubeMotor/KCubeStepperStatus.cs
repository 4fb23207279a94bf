using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    /// <summary>
    /// This has the same bit layout as StepperStatus, but it is built from
    /// KCubeStepperStatusStruct.
    /// </summary>
    public class KCubeStepperStatus : StatusBase, IStepperStatus
    {
        private int _encoder;

        /// <summary>
        /// KCubeStepperStatusStruct must begin with the MotorStatusStruct layout for the base cast
        /// to read the right fields.
        /// </summary>
        unsafe public KCubeStepperStatus(KCubeStepperStatusStruct* status)
            : base((MotorStatusStruct*)status)
        {
            _encoder = status->Encoder;
        }

        /// <summary>
        /// Copies another KCubeStepperStatus to this one.
        /// </summary>
        /// <param name="status"></param>
        public KCubeStepperStatus(KCubeStepperStatus status)
            : base(status)
        {
            _encoder = status._encoder;
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state. 
        /// </summary>
        public KCubeStepperStatus()
        {
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(KCubeStepperStatus status)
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
        public bool op_Inequality(KCubeStepperStatus status)
        {
            // This returns true for null.
            return !(op_Equality(status));
        }

        /// <summary>
        /// This us a flag indicating the motor has reached either the positive travel move limit or the positive software limit if this has been set.
        /// </summary>
        unsafe public virtual bool IsAtForwardSWLimit
        {
            // This is bit 1, shared with IsAtForwardHWLimit.
            get { return (Convert.ToBoolean((_status >> 1) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor has reached either the reverse travel move limit or the negative software limit if this has been set.
        /// </summary>
        unsafe public virtual bool IsAtBackwardSWLimit
        {
            // This is bit 0, shared with IsAtBackwardHWLimit.
            get { return (Convert.ToBoolean(_status & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flag indicating the motor is at either end of the travel.
        /// </summary>
        unsafe public virtual bool IsAtSWLimit
        {
            // This is bits 0 and 1, so it always equals IsAtHWLimit.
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
            // The value is bit 12 (mask 0x00001000).
            get { return (Convert.ToBoolean((_status >> 12) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is a flags indicating there is a error. It is when the encoder is selected as step counter but it has failed to work.
        /// </summary>
        unsafe public override bool IsError
        {
            // This is bit 30 only (mask 0x40000000).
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
