namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// Which kinds of entry a log shows, its buffer sizes and its panel state; stored per user.
    /// </summary>
    public class EventLogSettings
    {
        public bool ClearOnDisplay { get; set; } = true;

        public int LogBufferLimit { get; set; } = 1000;

        public int ErrorBufferLimit { get; set; } = 100;

        public bool LogErrors { get; set; } = true;

        public bool LogWarnings { get; set; } = true;

        public bool LogInfo { get; set; } = true;

        public bool LogHeader { get; set; } = true;

        public bool LogDiagnostics { get; set; }

        public bool LogDiagnosticsExt { get; set; }

        public bool LogTiming { get; set; }

        public bool ShowOutputWindow { get; set; }

        public double OutputHeight { get; set; } = 150;
    }

    public class ExtendedEventLogSettings : EventLogSettings
    {
        public bool LogComms { get; set; }

        public bool LogCommsRx { get; set; }

        public bool LogCommsTx { get; set; }

        public bool LogCommsStatusRx { get; set; }

        public bool LogCommsStatusTx { get; set; }

        public bool KeepErrorsOnTop { get; set; }

        /// <summary>
        /// True while any of the comms kinds is shown.
        /// </summary>
        public bool CommsLogging
        {
            get { return LogCommsRx || LogCommsTx || LogCommsStatusRx || LogCommsStatusTx; }
        }
    }
}
