/*
 * Plain value types carry the detector's readings and the loop's parameters between TCubeQuad and
 * its callers. QuadStatus is built by the device class from one set of readings and decodes the
 * operating mode from its raw status bits. The two event argument classes carry either a status or
 * a polling rate to the handlers of TCubeQuad's events.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.QuadCLI
{
    /// <summary>
    /// A position on the detector, in volts of the X and Y difference signals.
    /// </summary>
    public struct QuadPosition
    {
        public double X;

        public double Y;

        public QuadPosition(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Compares both coordinates with exact double equality, so positions that differ only by
        /// rounding are unequal.
        /// </summary>
        public static bool operator ==(QuadPosition a, QuadPosition b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(QuadPosition a, QuadPosition b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// The gains of the loop that steers the beam to the demanded position.
    /// </summary>
    public class QuadLoopParameters
    {
        public double ProportionalGain { get; set; }

        public double IntegralGain { get; set; }

        public double DerivativeGain { get; set; }
    }

    /// <summary>
    /// The range the demanded position is kept within.
    /// </summary>
    public class QuadPosDemandParameters
    {
        public QuadPosition MinDemand { get; set; }

        public QuadPosition MaxDemand { get; set; }
    }

    public class QuadNotchFilterParameters
    {
        public double NotchFilterCenterFrequency { get; set; }
    }

    /// <summary>
    /// What the detector reports: its mode, the beam's position difference and sum, and the demand.
    /// </summary>
    public class QuadStatus
    {
        public enum OperatingModes
        {
            [StringValue("Monitor")] PositionMonitoring = 1,
            [StringValue("Open Loop")] OpenLoop = 2,
            [StringValue("Closed Loop")] ClosedLoop = 3,
        }

        private readonly uint _status;
        private readonly QuadPosition _positionDifference;
        private readonly QuadPosition _demandedPosition;
        private readonly double _sum;

        /// <summary>
        /// The parameterless constructor leaves every field at zero, so such a status has no mode
        /// bit set and reports OpenLoop as its mode.
        /// </summary>
        public QuadStatus()
        {
        }

        internal QuadStatus(uint status, QuadPosition positionDifference, QuadPosition demandedPosition, double sum)
        {
            _status = status;
            _positionDifference = positionDifference;
            _demandedPosition = demandedPosition;
            _sum = sum;
        }

        public uint Status => _status;

        public QuadPosition PositionDifference => _positionDifference;

        public QuadPosition DemandedPosition => _demandedPosition;

        public double Sum => _sum;

        /// <summary>
        /// Each flag tests one bit of the raw status word against a mask from
        /// NativePositionAligner, so more than one flag can be true at once.
        /// </summary>
        public bool PositionMonitoring => (_status & NativePositionAligner.Monitoring) != 0;

        public bool OpenLoop => (_status & NativePositionAligner.OpenLoop) != 0;

        public bool ClosedLoop => (_status & NativePositionAligner.ClosedLoop) != 0;

        /// <summary>
        /// Monitoring wins over the loop bits, and closed loop wins over open loop. A status with
        /// none of the three bits set still reports OpenLoop.
        /// </summary>
        public OperatingModes Mode => PositionMonitoring ? OperatingModes.PositionMonitoring : ClosedLoop ? OperatingModes.ClosedLoop : OperatingModes.OpenLoop;

        public override bool Equals(object obj)
        {
            QuadStatus status = obj as QuadStatus;
            // The positions are compared with the struct's default field-by-field Equals, not with
            // its == operator.
            return status != null && status._status == _status && status._positionDifference.Equals(_positionDifference) && status._demandedPosition.Equals(_demandedPosition) && status._sum == _sum;
        }

        public override int GetHashCode()
        {
            // The demanded position is left out of the hash. Equals compares a superset of these
            // fields, so equal statuses still give equal hashes.
            return _status.GetHashCode() ^ _positionDifference.GetHashCode() ^ _sum.GetHashCode();
        }
    }

    public class QuadStatusEventArgs : EventArgs
    {
        public QuadStatusEventArgs(QuadStatus status)
        {
            Status = status;
        }

        public QuadStatus Status { get; }
    }

    public class PollingRateChangedEventArgs : EventArgs
    {
        public PollingRateChangedEventArgs(int pollingRate)
        {
            PollingRate = pollingRate;
        }

        public int PollingRate { get; }
    }
}
