/*
 * Decodes the controller's packed status word into named flags and holds one snapshot of its
 * readings. TCubeLaserDiode builds these snapshots and hands them to listeners through the event
 * argument types here. Bits 0 to 3 and bit 8 carry the laser, key, constant power, interlock and
 * polarity states, and bits 4 to 7 carry the photo diode range. LaserDiodeFactors gives the limits
 * the device class checks set points against, and the jog direction enum picks the sign of a jog.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.LaserDiodeCLI
{
    /// <summary>
    /// The status a laser diode controller reports: its status bits and its readings, currents in
    /// mA, the photo current in uA, the power in mW.
    /// </summary>
    public class LaserDiodeStatus
    {
        /// <summary>
        /// Single-bit masks, tested by the flag properties below and set by
        /// TCubeLaserDiode.GetStatusBits.
        /// </summary>
        public const uint LaserEnabledBit = 0x1;
        public const uint KeyEnabledBit = 0x2;
        public const uint ConstPBit = 0x4;
        public const uint SafetyInterlockBit = 0x8;
        public const uint PolarityBit = 0x100;

        public enum PolarityModes
        {
            [StringValue("Cathode Grounded")]
            POLARITY_POSITIVE = 1,

            [StringValue("Anode Grounded")]
            POLARITY_NEGATIVE = 2,
        }

        public enum PowerUnits
        {
            POWERUNITS_WATTS,
            POWERUNITS_DBM,
        }

        /// <summary>The photo diode ranges, as bits 4 to 7 of the status.</summary>
        public enum TIA_Ranges
        {
            /// <summary>
            /// Each range is one bit, so shifted left by 4 it lands in one status bit: TIA_1mA = 4
            /// becomes 0x40.
            /// </summary>
            [StringValue("10uA")]
            TIA_10uA = 1,

            [StringValue("100uA")]
            TIA_100uA = 2,

            [StringValue("1mA")]
            TIA_1mA = 4,

            [StringValue("10mA")]
            TIA_10mA = 8,
        }

        public LaserDiodeStatus()
        {
            // With no status word every flag reads false, and the range defaults to the lowest.
            TIARange = TIA_Ranges.TIA_10uA;
        }

        internal LaserDiodeStatus(uint status, decimal actualCurrent, decimal photoCurrent, decimal actualPower, decimal laserSetPoint)
        {
            Status = status;
            ActualCurrent = actualCurrent;
            PhotoCurrent = photoCurrent;
            ActualPower = actualPower;
            LaserSetPoint = laserSetPoint;
            // Recovers the range from bits 4 to 7: status 0x45 gives (0x45 >> 4) & 0xF = 4, which
            // is TIA_1mA. A value that is not a member, such as 0, still casts but matches no
            // name.
            TIARange = (TIA_Ranges)((status >> 4) & 0xF);
        }

        public uint Status { get; private set; }

        public decimal ActualCurrent { get; private set; }

        public decimal ActualVoltage { get; private set; }

        public decimal PhotoCurrent { get; private set; }

        public decimal ActualPower { get; private set; }

        public decimal LaserSetPoint { get; private set; }

        public TIA_Ranges TIARange { get; private set; }

        public bool LaserEnabled => (Status & LaserEnabledBit) != 0;

        public bool KeyEnabled => (Status & KeyEnabledBit) != 0;

        /// <summary>Constant power, the photo diode closing the loop.</summary>
        public bool ClosedLoop => (Status & ConstPBit) != 0;

        public bool SafetyInterlockEnabled => (Status & SafetyInterlockBit) != 0;

        /// <summary>
        /// These masks, for bits 10, 11, 13, 14 and 30, have no named constants.
        /// </summary>
        public bool CurrentLimitReached => (Status & 0x400) != 0;

        public bool LaserOpenCircuit => (Status & 0x800) != 0;

        public bool TIA_OverLimit => (Status & 0x2000) != 0;

        public bool TIA_UnderLimit => (Status & 0x4000) != 0;

        public bool IsError => (Status & 0x40000000) != 0;

        public override bool Equals(object obj)
        {
            LaserDiodeStatus other = obj as LaserDiodeStatus;
            // Compares the status word and every reading; TIARange is left out because it is
            // derived from the status word.
            return other != null && other.Status == Status && other.ActualCurrent == ActualCurrent && other.ActualVoltage == ActualVoltage
                   && other.PhotoCurrent == PhotoCurrent && other.ActualPower == ActualPower && other.LaserSetPoint == LaserSetPoint;
        }

        public override int GetHashCode()
        {
            // Hashes a subset of the fields Equals compares, so statuses that are equal always
            // hash alike.
            return Status.GetHashCode() ^ ActualCurrent.GetHashCode() ^ ActualPower.GetHashCode();
        }
    }

    public class LaserDiodeStatusEventArgs : EventArgs
    {
        public LaserDiodeStatusEventArgs(LaserDiodeStatus status)
        {
            Status = status;
        }

        public LaserDiodeStatus Status { get; private set; }
    }

    public delegate void LaserDiodeStatusUpdateDelegate(object sender, LaserDiodeStatusEventArgs e);

    public class MaxCurrentEventArgs : EventArgs
    {
        public MaxCurrentEventArgs(short maxCurrent)
        {
            MaxCurrent = maxCurrent;
        }

        /// <summary>The current limit in mA.</summary>
        public short MaxCurrent { get; private set; }
    }

    public static class LaserDiodeFactors
    {
        /// <summary>The controller's highest current limit in mA.</summary>
        public static decimal MaxLaserDiodeCurrent()
        {
            // Reads the device class constant, 220.
            return TCubeLaserDiode.MaxLaserDiodeCurrent;
        }

        /// <summary>The top of a photo diode range in uA.</summary>
        public static decimal TIAMax(LaserDiodeStatus.TIA_Ranges range)
        {
            // Maps a range to its top in uA, e.g. TIA_1mA gives 1000.
            switch (range)
            {
                case LaserDiodeStatus.TIA_Ranges.TIA_100uA:
                    return 100M;
                case LaserDiodeStatus.TIA_Ranges.TIA_1mA:
                    return 1000M;
                case LaserDiodeStatus.TIA_Ranges.TIA_10mA:
                    return 10000M;
                default:
                    // TIA_10uA and any value not named above, such as 0 or combined bits, fall
                    // back to 10.
                    return 10M;
            }
        }
    }

    public static class LaserDiodeJogBySettings
    {
        public enum LaserDiodeJogDirection
        {
            /// <summary>
            /// In TCubeLaserDiode.Jog, Forward adds the jog step to the set point and Reverse
            /// subtracts it.
            /// </summary>
            Forward = 1,
            Reverse = 2,
        }
    }
}
