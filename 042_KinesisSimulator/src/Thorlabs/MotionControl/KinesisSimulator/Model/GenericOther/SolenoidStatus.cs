/*
 * Provides the solenoid status as flags over an inherited bit word: open at bit 0 (0x1), key
 * enabled at 0x2000 and channel enabled at 0x80000000. It also defines the exception type that the
 * solenoid simulator logs separately.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class SolenoidStatus : StatusBase
    {
        private const uint IsOpenMask = 0x00000001;
        private const uint IsKeyEnabledMask = 0x00002000;

        private const uint ChannelEnabledMask = 0x80000000;

        /// <summary>
        /// A new status starts with channel and key enabled and the solenoid closed.
        /// </summary>
        public SolenoidStatus() : base()
        {
            ChannelEnabled = true;
            IsKeyEnabled = true;
        }

        /// <summary>
        /// Copies the whole bit word, so every flag of the copy reads the same as the source.
        /// </summary>
        public SolenoidStatus(SolenoidStatus status)
        {
            Status = status.Status;
        }

        #region properties

        public bool IsOpen
        {
            get
            {
                return IsSet(IsOpenMask);
            }
            set
            {
                Set(IsOpenMask, value);
            }
        }

        public bool IsKeyEnabled
        {
            get
            {
                return IsSet(IsKeyEnabledMask);
            }
            set
            {
                Set(IsKeyEnabledMask, value);
            }
        }

        public bool ChannelEnabled
        {
            get
            {
                return IsSet(ChannelEnabledMask);
            }
            set
            {
                Set(ChannelEnabledMask, value);
            }
        }
        #endregion
    }

    [Serializable]
    public class SolenoidSimulatorException : Exception
    {
        /// <summary>
        /// The message is prefixed with "Solenoid Exception: ", so the logged text shows where it
        /// came from.
        /// </summary>
        public SolenoidSimulatorException(string message) : base("Solenoid Exception: " + message)
        { }
    }
}
