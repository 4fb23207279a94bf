/*
 * Holds the value types that the position aligner device class and its UI exchange. These are an
 * XYPosition pair; the loop, demand-range and notch parameter groups; the enums used by the
 * settings sections; and a status snapshot with its event arguments. PositionAlignerStatus derives
 * its mode from the status bits, and IPositionAligner lists the calls the UI makes on the device.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.PositionAlignerCLI
{
    /// <summary>
    /// A position on the detector, in volts of the X and Y difference signals.
    /// </summary>
    public struct XYPosition
    {
        /// <summary>
        /// Public mutable fields in a struct: assigning an XYPosition copies both values, so
        /// changing a copy leaves the original alone.
        /// </summary>
        public double X;

        public double Y;

        public XYPosition(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Compares doubles exactly. (0.1 + 0.2, 0) does not equal (0.3, 0), and a NaN coordinate
        /// never equals itself.
        /// </summary>
        public static bool operator ==(XYPosition a, XYPosition b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(XYPosition a, XYPosition b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Numbered from 1, so the default value 0 is neither named sense.
    /// </summary>
    public enum DirectionSense
    {
        [StringValue("Positive")] Positive = 1,
        [StringValue("Negative")] Negative = 2,
    }

    /// <summary>
    /// Where the low voltage outputs go; the values are those of the settings.
    /// </summary>
    public enum PositionAlignerLVRoutes
    {
        /// <summary>
        /// A value read from the settings that is neither 1 nor 2 is kept as its number, since the
        /// cast is unchecked.
        /// </summary>
        [StringValue("SMA only")] SMAOnly = 1,
        [StringValue("Hub and SMA")] HubAndSMA = 2,
        /// <summary>The route taken when the settings hold none of the above: SMA only, as devices start.</summary>
        [StringValue("SMA only")] CentreUm = SMAOnly,
    }

    /// <summary>
    /// What the outputs hold when the loop opens; the values are those of the settings.
    /// </summary>
    public enum PositionAlignerOpenLoopHoldValues
    {
        /// <summary>
        /// Numbered from 1 like the settings values, so 0 is not a named option.
        /// </summary>
        [StringValue("Hold on zero")] HoldOnZero = 1,
        [StringValue("Hold on last value")] Hold = 2,
    }

    /// <summary>
    /// The gains of the loop that steers the beam to the demanded position.
    /// </summary>
    public class PositionAlignerLoopParameters
    {
        /// <summary>
        /// No range is enforced on the gains here; they are sent as given.
        /// </summary>
        public double ProportionalGain { get; set; }

        public double IntegralGain { get; set; }

        public double DerivativeGain { get; set; }
    }

    /// <summary>
    /// The range the demanded position is kept within.
    /// </summary>
    public class PositionAlignerPosDemandParameters
    {
        /// <summary>
        /// Both corners are compared axis by axis, inclusively, when a position is demanded.
        /// </summary>
        public XYPosition MinDemand { get; set; }

        public XYPosition MaxDemand { get; set; }
    }

    public class PositionAlignerNotchFilterParameters
    {
        public PositionAlignerNotchFilterParameters()
        {
        }

        /// <summary>
        /// Copies the three values, so later edits to the copy leave the source alone. A null
        /// source throws.
        /// </summary>
        public PositionAlignerNotchFilterParameters(PositionAlignerNotchFilterParameters source)
        {
            NotchFilterCenterFrequency = source.NotchFilterCenterFrequency;
            NotchFilterQ = source.NotchFilterQ;
            NotchFilterEnabled = source.NotchFilterEnabled;
        }

        public double NotchFilterCenterFrequency { get; set; }

        public double NotchFilterQ { get; set; }

        public bool NotchFilterEnabled { get; set; }
    }

    public class PositionAlignerTriggerParameters
    {
        /// <summary>
        /// The values are those of the trigger settings.
        /// </summary>
        public enum PositionAlignerTrigModes
        {
            /// <summary>
            /// Values are sparse: 0x03 to 0x09 have no name, and such a value read from settings
            /// stays a bare number.
            /// </summary>
            [StringValue("Disabled")] Disabled = 0x00,
            [StringValue("Input GPI")] InputGPI = 0x01,
            [StringValue("Input loop open/close")] InputLoopOpenClose = 0x02,
            [StringValue("Output GPO")] OutputGPO = 0x0A,
            [StringValue("Sum above threshold")] SumAboveSpecifiedThreshold = 0x0B,
            [StringValue("Difference above threshold")] DifferenceAboveSpecifiedThreshold = 0x0C,
            [StringValue("Sum and difference above threshold")] SumThresholdAndDiffAboveThreshold = 0x0D,
        }

        public enum PositionAlignerTrigPolarities
        {
            /// <summary>
            /// Numbered from 1, so 0 is neither polarity.
            /// </summary>
            [StringValue("High")] High = 0x01,
            [StringValue("Low")] Low = 0x02,
        }
    }

    /// <summary>
    /// What the aligner reports: its mode, the beam's position difference and sum, and the demand.
    /// </summary>
    public class PositionAlignerStatus
    {
        public enum OperatingModes
        {
            /// <summary>
            /// Three names share value 1, so converting Monitor, MonitorOpenLoop or Detached to a
            /// number gives the same mode.
            /// </summary>
            [StringValue("Monitor")] PositionMonitoring = 1,
            [StringValue("Monitor")] MonitorOpenLoop = PositionMonitoring,
            [StringValue("Monitor")] Detached = PositionMonitoring,
            [StringValue("Open Loop")] OpenLoop = 2,
            [StringValue("Closed Loop")] ClosedLoop = 3,
        }

        /// <summary>
        /// All four values are fixed at construction, so a status is a snapshot that later device
        /// changes do not alter.
        /// </summary>
        private readonly uint _status;
        private readonly XYPosition _positionDifference;
        private readonly XYPosition _demandedPosition;
        private readonly double _sum;

        /// <summary>
        /// Leaves every field zero. With no status bits set, Mode then reports OpenLoop.
        /// </summary>
        public PositionAlignerStatus()
        {
        }

        internal PositionAlignerStatus(uint status, XYPosition positionDifference, XYPosition demandedPosition, double sum)
        {
            _status = status;
            _positionDifference = positionDifference;
            _demandedPosition = demandedPosition;
            _sum = sum;
        }

        public uint Status => _status;

        public XYPosition PositionDifference => _positionDifference;

        public XYPosition DemandedPosition => _demandedPosition;

        public double Sum => _sum;

        /// <summary>
        /// Each flag tests one mask from NativePositionAligner against the raw bits.
        /// </summary>
        public bool PositionMonitoring => (_status & NativePositionAligner.Monitoring) != 0;

        public bool OpenLoop => (_status & NativePositionAligner.OpenLoop) != 0;

        public bool ClosedLoop => (_status & NativePositionAligner.ClosedLoop) != 0;

        /// <summary>
        /// Monitoring takes precedence over closed loop, and anything else counts as open loop.
        /// Bits with both monitoring and closed loop set give PositionMonitoring, and bits with
        /// neither give OpenLoop.
        /// </summary>
        public OperatingModes Mode => PositionMonitoring ? OperatingModes.PositionMonitoring : ClosedLoop ? OperatingModes.ClosedLoop : OperatingModes.OpenLoop;

        public override bool Equals(object obj)
        {
            PositionAlignerStatus status = obj as PositionAlignerStatus;
            // Positions are compared with the struct's default Equals rather than its == operator.
            // The status and sum must match exactly.
            return status != null && status._status == _status && status._positionDifference.Equals(_positionDifference) && status._demandedPosition.Equals(_demandedPosition) && status._sum == _sum;
        }

        public override int GetHashCode()
        {
            // The demanded position is not mixed in, so statuses that differ only in demand hash
            // alike.
            return _status.GetHashCode() ^ _positionDifference.GetHashCode() ^ _sum.GetHashCode();
        }
    }

    public class PositionAlignerStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the snapshot built by RequestStatus; it does not change afterwards.
        /// </summary>
        public PositionAlignerStatusEventArgs(PositionAlignerStatus status)
        {
            Status = status;
        }

        public PositionAlignerStatus Status { get; }
    }

    public class PollingRateChangedEventArgs : EventArgs
    {
        public PollingRateChangedEventArgs(int pollingRate)
        {
            // The interval in milliseconds, as passed to StartPolling.
            PollingRate = pollingRate;
        }

        public int PollingRate { get; }
    }

    /// <summary>
    /// A position aligner as its UI drives it.
    /// </summary>
    public interface IPositionAligner : IGenericDeviceCLI
    {
        /// <summary>
        /// Raised by RequestStatus after mode, position and enable changes, and only while status
        /// listening is on.
        /// </summary>
        event EventHandler<PositionAlignerStatusEventArgs> StatusUpdate;

        PositionAlignerStatus Status { get; }

        ThorlabsPositionAlignerSettings PositionAlignerDeviceSettings { get; }

        void SetOperatingMode(PositionAlignerStatus.OperatingModes mode, bool autoOnOff);

        void SetPosition(XYPosition position);

        void SetClosedLoopPosition(XYPosition position);

        XYPosition GetDemandedPosition();

        PositionAlignerLoopParameters GetLoopPIDparams();

        PositionAlignerPosDemandParameters GetPosDemandParams();

        PositionAlignerNotchFilterParameters GetNotchFilterparams();

        void SetNotchFilterparams(PositionAlignerNotchFilterParameters parameters);

        void UpdateActors(DeviceSettings deviceSettings);

        /// <summary>
        /// Loads the configuration and, depending on the startup mode, reads settings from the
        /// device or sends the stored ones to it.
        /// </summary>
        PositionAlignerConfiguration GetPositionAlignerConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);
    }
}
