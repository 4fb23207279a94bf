/*
 * Holds a snapshot of laser source state: a raw status word plus current, actual power and set
 * power readings. The boolean flags come from masking the word. Equals compares all four values.
 * The hash mixes only three of them, so equal snapshots still always share a hash.
 * LaserSourceStatusEventArgs carries one snapshot to event handlers. LaserSourceLimits holds the
 * power ceiling. The remaining static classes hold enums whose numbers are the device's, with
 * StringValue text for display.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.LaserSourceCLI
{
    /// <summary>
    /// The status a laser source reports: its status bits and its readings, the current in mA,
    /// the power in mW.
    /// </summary>
    public class LaserSourceStatus
    {
        /// <summary>
        /// One bit per flag. For example, a Status of 0x5 makes LaserEnabled and ClosedLoop true,
        /// and KeyEnabled and SafetyInterlockEnabled false.
        /// </summary>
        public const uint LaserEnabledBit = 0x1;
        public const uint KeyEnabledBit = 0x2;
        public const uint ClosedLoopBit = 0x4;
        public const uint SafetyInterlockBit = 0x8;

        /// <summary>
        /// Leaves Status and every reading at zero, so every flag reads false.
        /// </summary>
        public LaserSourceStatus()
        {
        }

        internal LaserSourceStatus(uint status, decimal actualCurrent, decimal actualPower, decimal setPower)
        {
            Status = status;
            ActualCurrent = actualCurrent;
            ActualPower = actualPower;
            SetPower = setPower;
        }

        public uint Status { get; private set; }

        public decimal ActualCurrent { get; private set; }

        public decimal ActualPower { get; private set; }

        public decimal SetPower { get; private set; }

        public bool LaserEnabled => (Status & LaserEnabledBit) != 0;

        public bool KeyEnabled => (Status & KeyEnabledBit) != 0;

        /// <summary>Constant power, the power reading closing the loop.</summary>
        public bool ClosedLoop => (Status & ClosedLoopBit) != 0;

        public bool SafetyInterlockEnabled => (Status & SafetyInterlockBit) != 0;

        public override bool Equals(object obj)
        {
            LaserSourceStatus other = obj as LaserSourceStatus;
            // Returns false for null or for any other type, because the as cast yields null.
            return other != null && other.Status == Status && other.ActualCurrent == ActualCurrent && other.ActualPower == ActualPower && other.SetPower == SetPower;
        }

        public override int GetHashCode()
        {
            // Leaves out ActualCurrent. Snapshots that differ only in current share a hash but are
            // not equal.
            return Status.GetHashCode() ^ ActualPower.GetHashCode() ^ SetPower.GetHashCode();
        }
    }

    public class LaserSourceStatusEventArgs : EventArgs
    {
        public LaserSourceStatusEventArgs(LaserSourceStatus status)
        {
            Status = status;
        }

        public LaserSourceStatus Status { get; private set; }
    }

    /// <summary>
    /// The limits of a laser source.
    /// </summary>
    public class LaserSourceLimits
    {
        internal LaserSourceLimits(decimal maxPower)
        {
            MaxPower = maxPower;
        }

        /// <summary>The highest power in mW.</summary>
        public decimal MaxPower { get; private set; }
    }

    public static class LaserSourceJogBySettings
    {
        public enum LaserSourceJogDirection
        {
            /// <summary>
            /// The numbers 1 and 2 are the values for plus and minus; 0 is not named.
            /// </summary>
            JogPlus = 1,
            JogMinus = 2,
        }
    }

    public static class LaserSourceOPMode
    {
        /// <summary>The operating modes, numbered as the device stores them.</summary>
        public enum OpModes
        {
            [StringValue("Constant Power")]
            ConstantPower = 0,

            [StringValue("Constant Current")]
            ConstantCurrent = 1,
        }
    }

    /// <summary>
    /// The trigger ports, numbered as the device stores them.
    /// </summary>
    public static class LaserSourceTriggerIO
    {
        public enum TriggerIOModes
        {
            [StringValue("Disabled")]
            Disabled = 0,

            [StringValue("Digital Input")]
            Input = 1,

            [StringValue("External Power Control")]
            ExtLsPwrCtrl = 2,

            [StringValue("External Index Control")]
            ExtLsIndexCtrl = 3,

            /// <summary>
            /// The jump from 3 to 10 follows the device's numbering.
            /// </summary>
            [StringValue("Digital Output")]
            Output = 10,
        }

        public enum TriggerPolarities
        {
            /// <summary>
            /// The numbers start at 1, so 0 has no name.
            /// </summary>
            [StringValue("Active High")]
            TriggerHigh = 1,

            [StringValue("Active Low")]
            TriggerLow = 2,
        }
    }
}
