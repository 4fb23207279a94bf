/*
 * Adds stepper-specific flags to MotorStatus. Each flag reads or writes one bit mask through the
 * inherited IsSet and Set. An encoder count is kept as a separate plain property.
 */
using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class StepperMotorStatus : MotorStatus
    {
        #region Constants

        /// <summary>
        /// Each mask has a single bit, and no two masks share one. The software limits use the two
        /// lowest bits.
        /// </summary>
        private const UInt32 ForwardSoftwareLimitMask = 0x00000001;
        private const UInt32 ReverseSoftwareLimitMask = 0x00000002;
        private const UInt32 MotorConnectedMask = 0x00000100;
        private const UInt32 InterlockMask = 0x00001000;
        #endregion

        #region Public Interface

        public bool ForwardSoftwareLimit
        {
            get
            {
                return IsSet(ForwardSoftwareLimitMask);
            }
            set
            {
                Set(ForwardSoftwareLimitMask, value);
            }
        }

        public bool ReverseSoftwareLimit
        {
            get
            {
                return IsSet(ReverseSoftwareLimitMask);
            }
            set
            {
                Set(ReverseSoftwareLimitMask, value);
            }
        }

        public bool MotorConnected
        {
            get
            {
                return IsSet(MotorConnectedMask);
            }
            set
            {
                Set(MotorConnectedMask, value);
            }
        }

        public bool Interlock
        {
            get
            {
                return IsSet(InterlockMask);
            }
            set
            {
                Set(InterlockMask, value);
            }
        }

        /// <summary>
        /// Not part of the masked bits; the simulator writes it alongside the position on every
        /// move update.
        /// </summary>
        public Int32 EncoderCount { get; set; }
        #endregion
    }
}
