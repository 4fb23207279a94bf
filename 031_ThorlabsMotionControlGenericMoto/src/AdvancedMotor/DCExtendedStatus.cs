using System;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// The Status class is a read-only class that represents the current state of the a device. 
    /// It is a mirror class to the native class MotorStatus.
    /// </summary>
    public class DCExtendedStatus : DCStatus
    {
        private short _motorCurrent;

        /// <summary>
        /// The base constructor reads the shared leading fields through the pointer cast, so the
        /// extended struct must begin with the same layout as DCStatusStruct; only the motor
        /// current is read here.
        /// </summary>
        unsafe public DCExtendedStatus(DCExtendedStatusStruct* status)
            : base((DCStatusStruct*)status)
        {
            _motorCurrent = status->MotorCurrent;
        }

        /// <summary>
        /// Copies another DCExtendedStatus to this one.
        /// </summary>
        /// <param name="status"></param>
        public DCExtendedStatus(DCExtendedStatus status)
            : base(status)
        {
            // The private field is read directly, so a subclass override of MotorCurrent on the
            // source does not affect the copy.
            _motorCurrent = status._motorCurrent;
        }

        /// <summary>
        /// Default constructor. Used to initialize to non-moving default state. 
        /// </summary>
        public DCExtendedStatus()
        {
            // The base constructors leave status bits zero and position info at its defaults, so a
            // new object reports no flags set.
            _motorCurrent = 0;
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(DCExtendedStatus status)
        {
            // A null argument gives false, and the base comparison also checks the status bits and
            // the position info, so two snapshots are equal only when the motor current matches as
            // well.
            if (status != null && base.op_Equality(status) && status._motorCurrent == _motorCurrent)
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="status"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(DCExtendedStatus status)
        {
            // A null argument gives true, because equality with null is always false.
            return !(op_Equality(status));
        }

        /// <summary>
        /// This is the motor current. Units are in mA
        /// </summary>
        public virtual short MotorCurrent
        {
            get { return _motorCurrent; }
        }

        /// <summary>
        /// This is the flag indicating PWM driver open error.
        /// It reports it has lost contact with the PWM drive chip. This is a serious hardware error and will probably require the hardware return to Thorlabs for repair.
        /// </summary>
        unsafe public virtual bool IsPwmDriverOpenError
        {
            // This flag is inverted: it is true when bit 8 is clear. For example, a status of
            // 0x00000100 reports no PWM open error, while 0 reports one.
            get { return ((!(Convert.ToBoolean((_status >> 8) & 0x00000001))) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating PWM driver overcurrent error.
        /// It reports that too much current has been drawn by the PWM drive chip and it has safely shutdown. A reset of the hardware is required.
        /// </summary>
        unsafe public virtual bool IsPwmDriverOvercurrentError
        {
            // The value is bit 17 (mask 0x00020000).
            get { return (Convert.ToBoolean((_status >> 17) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating bus voltage out of tolerance.
        /// This is a serious hardware error and will probably require the hardware return to Thorlabs for repair.
        /// </summary>
        unsafe public virtual bool IsBusVoltageOutOfToleranceError
        {
            // The value is bit 18 (mask 0x00040000).
            get { return (Convert.ToBoolean((_status >> 18) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating overcurrent on the bus. The DC motor driver chip has detected a significant overcurrent on the main +60 V rail and had to shutdown to avoid damage.
        /// Safe operation can be resumed by enabling the motor, however this is a serious hardware error and will probably require the hardware return to Thorlabs for repair.
        /// </summary>
        unsafe public virtual bool IsBusOverCurrentError
        {
            // The value is bit 27 (mask 0x08000000).
            get { return ((Convert.ToBoolean((_status >> 27) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is the flag overcurrent error.
        /// The DC motor driver chip has detected an overcurrent and had to shutdown.
        /// The motor must be disabled and the error cleared before resuming closed loop operation - remote clients should monitor this flag.
        /// Usually caused by trying to drive the motor too hard (moving too fast), or from trying to move past a travel constraint (like a rotation stop or gentry limit).
        /// </summary>
        unsafe public virtual bool IsOvercurrentError
        {
            // The value is bit 26 (mask 0x04000000).
            get { return (Convert.ToBoolean((_status >> 26) & 0x00000001) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating current fault (energy overload protection).
        /// The DC motor driver chip has detected an overcurrent and had to shutdown.
        /// The motor must be disabled and the error cleared before resuming closed loop operation - remote clients should monitor this flag.
        /// Usually caused by trying to drive the motor too hard (moving too fast), or from trying to move past a travel constraint (like a rotation stop or gentry limit).
        /// </summary>
        unsafe public virtual bool IsEnergyOverloadError
        {
            // This is the same bit 24 that DCStatus.IsCurrentLimitError reads, so both always
            // agree.
            get { return ((Convert.ToBoolean((_status >> 24) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is the flag indicating Hall-Encoder fault.
        /// The Hall position sensors have failed, or have been tampered with. This is a serious hardware error and will probably require the hardware return to Thorlabs for repair.
        /// </summary>
        unsafe public virtual bool IsEncoderError
        {
            // The value is bit 25 (mask 0x02000000).
            get { return ((Convert.ToBoolean((_status >> 25) & 0x00000001)) ? true : false); }
        }

        /// <summary>
        /// This is a flags indicating there is a error.
        /// </summary>
        unsafe public override bool IsError
        {
            // Because IsPwmDriverOpenError is true when bit 8 is clear, this is true for the
            // default all-zero status.
            get { return (base.IsError || IsPwmDriverOpenError || IsPwmDriverOvercurrentError || IsBusOverCurrentError || IsBusVoltageOutOfToleranceError || IsOvercurrentError || IsEnergyOverloadError || IsEncoderError ? true : false); }
        }
    }
}
