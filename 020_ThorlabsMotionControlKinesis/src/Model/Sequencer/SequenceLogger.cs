/*
 * Writes sequencer and device events to a per-sequence file log keyed by the sequence ID, and,
 * depending on the flags in Parameters, to the application's main log. Initialize sets the
 * parameters, StartLogging opens the file logger and writes a start header, and StopLogging writes
 * a closing header and stops it. Each access to the per-sequence logger happens under one lock and
 * first checks that the logger exists. Calls made before StartLogging or after StopLogging
 * therefore reach only the main log. BuildOutputString lays out each file entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceLogger : ISequenceLogger
    {
        /// <summary>
        /// Serialises the existence check and the write on the per-sequence logger across threads;
        /// writes to the main log happen outside it.
        /// </summary>
        private readonly Object _lockObject = new Object();

        public SequenceLogger()
        {
            // Default parameters let the Log methods read their flags before Initialize is called.
            Parameters = new SequenceLogParameters();
        }

        public bool IsLogging { get; private set; }

        public SequenceLogParameters Parameters { get; private set; }

        public void Initialize(SequenceLogParameters logParameters)
        {
            // While a logger for that sequence ID is running, Parameters stay unchanged, so the
            // flags and filename cannot switch mid-run. A null argument is ignored, and the stored
            // object is newly constructed from the argument.
            if (logParameters == null || EventLogManager.IsLoggerEnabled(logParameters.SequenceID))
            {
                return;
            }
            Parameters = new SequenceLogParameters(logParameters);
        }

        public void LogSequenceWarning(string info, string error)
        {
            // Sequence warnings need only LogSequenceEvents and skip the LogComments check that
            // sequence entries use.
            if (!Parameters.LogSequenceEvents)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordWarning(Parameters.SequenceID, info,
                        error);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordWarning(Parameters.SequenceID, info, error);
            }
        }

        public void LogSequenceEntry(string text, Dictionary<string, object> parameters)
        {
            if (!Parameters.LogSequenceEvents || !Parameters.LogComments)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordInfo(Parameters.SequenceID, text, parameters);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordInfo(Parameters.SequenceID, text, parameters);
            }
        }

        public void LogSequenceHeader(string text)
        {
            // Headers are gated by LogHeader rather than by LogComments.
            if (!Parameters.LogSequenceEvents || !Parameters.LogHeader)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordHeader(Parameters.SequenceID, text);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordHeader(Parameters.SequenceID, text);
            }
        }

        public void LogDeviceEntry(string eventID, string text, Dictionary<string, object> parameters)
        {
            // The device-level methods check LogDeviceEvents and record the caller's event ID
            // instead of the sequence ID.
            if (!Parameters.LogDeviceEvents || !Parameters.LogComments)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordInfo(eventID, text, parameters);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordInfo(eventID, text, parameters);
            }
        }

        public void LogDeviceHeader(string eventID, string text)
        {
            if (!Parameters.LogDeviceEvents || !Parameters.LogHeader)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordHeader(eventID, text);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordHeader(eventID, text);
            }
        }

        public void LogDeviceComments(string eventID, string text)
        {
            if (!Parameters.LogDeviceEvents || !Parameters.LogComments)
            {
                return;
            }
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordInfo(eventID, text);
                }
            }
            if (Parameters.LogInfoToMainLog)
            {
                EventLogManager.DefaultLogger.RecordInfo(eventID, text);
            }
        }

        /// <summary>
        /// Errors ignore every logging flag: they go to the per-sequence file when it exists and
        /// always to the main log.
        /// </summary>
        public void LogError(string eventID, string error, Exception ex)
        {
            // A DeviceException is recorded as "Command Error" with its function name as an
            // extended detail, and its main-log record comes from its own LogException rather than
            // DefaultLogger. Other exceptions are recorded with the caller's error text and the
            // exception.
            var deviceException = (ex) as DeviceException;
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    if (deviceException != null)
                    {
                        var extended = new Dictionary<string, object> {{"Function Name", deviceException.FunctionName}};
                        EventLogManager.EventLogger(Parameters.SequenceID).RecordError(eventID, "Command Error",
                            deviceException.Message, extended);
                    }
                    else
                    {
                        EventLogManager.EventLogger(Parameters.SequenceID)
                            .RecordError(eventID, error, ex);
                    }
                }
            }
            if (deviceException != null)
            {
                deviceException.LogException();
            }
            else
            {
                EventLogManager.DefaultLogger.RecordError(eventID, error, ex);
            }
        }

        public void LogError(string eventID, string error, string text, Dictionary<string, object> parameters)
        {
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordError(eventID, error, text, parameters);
                }
            }
            EventLogManager.DefaultLogger.RecordError(eventID, error, text, parameters);
        }

        /// <summary>
        /// Unlike LogSequenceWarning, this ignores the flags and always reaches the main log.
        /// </summary>
        public void LogWarning(string eventID, string warning, string text, Dictionary<string, object> parameters)
        {
            lock (_lockObject)
            {
                if (EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    EventLogManager.EventLogger(Parameters.SequenceID).RecordWarning(eventID, warning, text, parameters);
                }
            }
            EventLogManager.DefaultLogger.RecordWarning(eventID, warning, text, parameters);
        }

        public void StartLogging(List<string> devices)
        {
            lock (_lockObject)
            {
                // A logger already registered for this ID is reused as it is, so a second call
                // creates no second file and keeps the existing format.
                if (!EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    var logger = new FileLogger(Parameters.SequenceID, Parameters.SequenceLogFilename(true, devices));
                    EventLogManager.CreateLogger(Parameters.SequenceID, logger, Parameters.AppendSequenceLog);
                    // The formatter is set before logging starts, so every line of the file goes
                    // through BuildOutputString.
                    logger.SetAlternateFormatter(BuildOutputString);
                    logger.StartLogging(Parameters.AppendSequenceLog);
                }
            }
           
            Thread.Sleep(500);
            // This call is made outside the lock because LogSequenceHeader takes the lock itself.
            // It still depends on LogSequenceEvents and LogHeader, so the start header can be
            // skipped.
            LogSequenceHeader("Sequence Started");
        }

        public void StopLogging(string stopLoggingData)
        {
            lock (_lockObject)
            {
                if (!EventLogManager.IsLoggerEnabled(Parameters.SequenceID))
                {
                    return;
                }
                // The closing header is written while the lock is held. Monitor locks are
                // re-entrant, so the nested lock inside LogSequenceHeader does not block, and
                // other threads cannot write between the header and the stop.
                LogSequenceHeader("Sequence Completed: "+stopLoggingData);
                Thread.Sleep(500);
                // Stops with the flag inverted from AppendSequenceLog, which StartLogging passed
                // unchanged.
                EventLogManager.StopLogger(Parameters.SequenceID, !Parameters.AppendSequenceLog);
            }
        }

        /// <summary>
        /// Produces one tab-separated line: time to the millisecond, entry type, event ID and
        /// description. Extended details go on that same line as " \tKey: Value" pairs. Otherwise
        /// the exception text follows on new lines, each tab-indented, with blank lines removed. An
        /// entry that has both writes only the extended details. Example: details {Function Name:
        /// MoveTo} end the line with " \tFunction Name: MoveTo".
        /// </summary>
        private void BuildOutputString(EventLoggerEntry entry, StringBuilder stringBuilder)
        {
            stringBuilder.Append(entry.Recorded.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            stringBuilder.Append(" \t");
            stringBuilder.Append(entry.Type);
            stringBuilder.Append(" \t");
            stringBuilder.Append(entry.EventID);
            stringBuilder.Append(" \t");
            stringBuilder.Append(entry.Description);

            if (entry.ExtendedDetails != null && entry.ExtendedDetails.Any())
            {
                foreach (var ext in entry.ExtendedDetails)
                {
                    stringBuilder.Append(" \t" + ext.Key +": "+ext.Value);
                }
                stringBuilder.AppendLine();
            }
            else if (entry.ExceptionDetails != null)
            {

                stringBuilder.AppendLine();
                var exString = entry.ExceptionDetails.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var exStringBit in exString)
                {
                    stringBuilder.AppendLine("\t" + exStringBit);
                }
            }
            else
            {
                stringBuilder.AppendLine();
            }
        }


    }
}
