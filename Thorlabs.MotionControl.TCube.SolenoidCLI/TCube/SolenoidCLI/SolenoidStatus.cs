/*
 * Holds one snapshot of a solenoid controller's mode, state, key switch and toggle count. The
 * internal constructor, which TCubeSolenoid uses, normalises these from the raw native values.
 */
using System;

namespace Thorlabs.MotionControl.TCube.SolenoidCLI
{
    /// <summary>
    /// The status a solenoid controller reports.
    /// </summary>
    public class SolenoidStatus
    {
        public enum OperatingModes
        {
            Manual = 1,
            Single = 2,
            Auto = 3,
            Trigger = 4,
        }

        public enum OperatingStates
        {
            Active = 1,
            Inactive = 2,
            Running = 3,
        }

        public enum SolenoidStates
        {
            Open = 1,
            Closed = 2,
        }

        /// <summary>
        /// Describes an idle controller: manual, inactive and closed, with the key disabled and a
        /// zero count.
        /// </summary>
        public SolenoidStatus()
        {
            OperatingMode = OperatingModes.Manual;
            OperatingState = OperatingStates.Inactive;
            SolenoidState = SolenoidStates.Closed;
        }

        internal SolenoidStatus(OperatingModes operatingMode, OperatingStates operatingState, bool keyEnabled, uint toggleCount)
        {
            OperatingMode = operatingMode;
            KeyEnabled = keyEnabled;
            ToggleCount = toggleCount;
            // Only Active opens the solenoid. Active in Auto becomes Running and Open, and Active
            // in Manual stays Active and Open. A raw Running value is not Active, so it is kept as
            // Running with the solenoid Closed.
            bool active = operatingState == OperatingStates.Active;
            OperatingState = active && operatingMode != OperatingModes.Manual ? OperatingStates.Running : operatingState;
            SolenoidState = active ? SolenoidStates.Open : SolenoidStates.Closed;
        }

        public OperatingModes OperatingMode { get; private set; }

        /// <summary>Active or inactive in manual mode; running while a cycle mode is active.</summary>
        public OperatingStates OperatingState { get; private set; }

        public SolenoidStates SolenoidState { get; private set; }

        public bool KeyEnabled { get; private set; }

        public uint ToggleCount { get; private set; }

        public override bool Equals(object obj)
        {
            SolenoidStatus other = obj as SolenoidStatus;
            return other != null && other.OperatingMode == OperatingMode && other.OperatingState == OperatingState
                   && other.SolenoidState == SolenoidState && other.KeyEnabled == KeyEnabled && other.ToggleCount == ToggleCount;
        }

        public override int GetHashCode()
        {
            // The shifts put the three enums into separate bits. KeyEnabled is left out, which
            // still gives equal statuses equal hashes.
            return (int)OperatingMode ^ ((int)OperatingState << 4) ^ ((int)SolenoidState << 8) ^ (int)ToggleCount;
        }
    }

    public class SolenoidStatusEventArgs : EventArgs
    {
        public SolenoidStatusEventArgs(SolenoidStatus status)
        {
            Status = status;
        }

        public SolenoidStatus Status { get; private set; }
    }
}
