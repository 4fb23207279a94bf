/*
 * Holds one snapshot of a TEC controller's status, built by TCubeTEC from device reads and carried
 * to StatusUpdate listeners in TECStatusEventArgs. The properties are set only by the internal
 * constructor. The public constructor leaves every property at its default, so SensorType and
 * DisplayMode are 0 and TECEnabled is false.
 */
using System;

namespace Thorlabs.MotionControl.TCube.TECCLI
{
    /// <summary>
    /// The status a TEC controller reports: its status bits and its readings in sensor units.
    /// </summary>
    public class TECStatus
    {
        /// <summary>
        /// TCubeTEC sets this bit from the native enabled state.
        /// </summary>
        public const uint EnabledBit = 0x00000001;

        public TECStatus()
        {
        }

        internal TECStatus(uint status, TECLimits.SensorTypes sensorType, DisplayModeSettings.ControlDisplayModes displayMode, decimal setValue, decimal actualValue, int actualCurrent)
        {
            Status = status;
            SensorType = sensorType;
            DisplayMode = displayMode;
            SetValue = setValue;
            ActualValue = actualValue;
            ActualCurrent = actualCurrent;
        }

        public uint Status { get; private set; }

        public TECLimits.SensorTypes SensorType { get; private set; }

        public DisplayModeSettings.ControlDisplayModes DisplayMode { get; private set; }

        public decimal SetValue { get; private set; }

        /// <summary>
        /// Read from the device with the same hundredths scaling as SetValue.
        /// </summary>
        public decimal ActualValue { get; private set; }

        /// <summary>The drive current in mA.</summary>
        public int ActualCurrent { get; private set; }

        public bool TECEnabled
        {
            // Tests only EnabledBit, so other bits in Status do not affect it.
            get { return (Status & EnabledBit) != 0; }
        }

        /// <summary>Two statuses are equal when they hold the same bits and readings.</summary>
        public override bool Equals(object obj)
        {
            TECStatus other = obj as TECStatus;
            return other != null && other.Status == Status && other.SensorType == SensorType && other.DisplayMode == DisplayMode
                   && other.SetValue == SetValue && other.ActualValue == ActualValue && other.ActualCurrent == ActualCurrent;
        }

        public override int GetHashCode()
        {
            // Combines three of the six fields Equals compares; equal statuses still hash alike,
            // since those three fields match.
            return Status.GetHashCode() ^ SetValue.GetHashCode() ^ ActualValue.GetHashCode();
        }
    }

    public class TECStatusEventArgs : EventArgs
    {
        public TECStatusEventArgs(TECStatus status)
        {
            // Holds the snapshot passed in, which RequestStatus builds fresh on each raise.
            Status = status;
        }

        public TECStatus Status { get; private set; }
    }
}
