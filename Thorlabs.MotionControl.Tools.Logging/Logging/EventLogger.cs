/*
 * Collects log entries in memory for one logger. Each Record method builds an entry stamped with
 * DateTime.Now and passes it to EventBuilderAppend. Under one lock, that method adds the entry to
 * the combined list and to either the error or the other buffer, and drops the oldest of that
 * buffer once it passes its limit. It then raises EventListChanged outside the lock with only the
 * new entry. Readers get copies taken under the lock. FormatEntry turns entries into tab-separated
 * text for BuildOutput and SaveLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Thorlabs.MotionControl.Tools.Logging
{
    public class EventListChangeEventArgs : EventArgs
    {
        internal EventListChangeEventArgs(List<EventLoggerEntry> eventList)
        {
            EventList = eventList;
        }

        /// <summary>
        /// The entries just added.
        /// </summary>
        public List<EventLoggerEntry> EventList { get; }
    }

    /// <summary>
    /// Shows a logger's errors to the user.
    /// </summary>
    public interface IEventLoggerDisplay
    {
        void DisplayEventLog(string title);
    }

    /// <summary>
    /// Keeps the entries recorded to it, errors and warnings apart from the rest, each list
    /// trimmed to its buffer limit, and hands every new entry to its EventListChanged listeners.
    /// </summary>
    public class EventLogger
    {
        public enum LogFilterID
        {
            /// <summary>
            /// Converted to EventLogID through its int value: 0x408 is 1032, below 10000000, so it
            /// becomes "$1032".
            /// </summary>
            Warning = 0x408,
        }

        private readonly object _lockObject = new object();
        /// <summary>
        /// _eventList holds every kept entry in arrival order. The two buffers hold the same entry
        /// objects split by kind, and they are used to choose which entry to trim.
        /// </summary>
        private readonly List<EventLoggerEntry> _errorEntries = new List<EventLoggerEntry>();
        private readonly List<EventLoggerEntry> _otherEntries = new List<EventLoggerEntry>();
        private readonly List<EventLoggerEntry> _eventList = new List<EventLoggerEntry>();

        public EventLogger(string loggerName)
        {
            LoggerName = loggerName;
            // A fresh settings object starts with limits of 1000 entries and 100 errors;
            // EventLogManager overwrites both for the default logger.
            Settings = new EventLogSettings();
        }

        public event EventHandler<EventListChangeEventArgs> EventListChanged;

        public string LoggerName { get; }

        /// <summary>
        /// EventBuilderAppend reads the limit from whatever Settings holds at each call, so a
        /// lowered limit takes effect on the next entry of that kind.
        /// </summary>
        public EventLogSettings Settings { get; set; }

        public IEventLoggerDisplay Display { get; set; }

        /// <summary>
        /// EventLogManager sets this when a named logger starts or stops; recording in this class
        /// does not check it.
        /// </summary>
        internal bool Enabled { get; set; }

        /// <summary>
        /// All kept entries, oldest first.
        /// </summary>
        public List<EventLoggerEntry> EventList
        {
            // Returns a copy, so callers can enumerate it while other threads keep recording.
            get { lock (_lockObject) { return _eventList.ToList(); } }
        }

        public List<EventLoggerEntry> ErrorList
        {
            // Only entries of the Error kind are returned; warnings are kept in the error buffer
            // but are left out here.
            get { lock (_lockObject) { return _eventList.Where(item => item.Type == EventCatagory.Error).ToList(); } }
        }

        public bool ErrorsRecorded
        {
            get { lock (_lockObject) { return _eventList.Any(item => item.Type == EventCatagory.Error); } }
        }

        public void ClearEventLog()
        {
            lock (_lockObject)
            {
                _errorEntries.Clear();
                _otherEntries.Clear();
                _eventList.Clear();
            }
            // Listeners get null arguments rather than an empty list, so a handler must check the
            // arguments before reading EventList.
            EventListChanged?.Invoke(this, null);
        }

        public void RecordError(EventLogID eventID, string description, Exception ex, Dictionary<string, object> parameters = null, string details = null)
        {
            // The exception is kept whole on the entry; only the details string goes through
            // Details.
            EventBuilderAppend(new EventLoggerEntry(eventID.ToString(), description, EventCatagory.Error, ex, Details(null, parameters, details), DateTime.Now));
        }

        public void RecordError(EventLogID eventID, string description, string text, Dictionary<string, object> parameters = null, string details = null)
        {
            Record(eventID, description, EventCatagory.Error, text, parameters, details);
        }

        public void RecordWarning(EventLogID eventID, string description, Exception ex)
        {
            EventBuilderAppend(new EventLoggerEntry(eventID.ToString(), description, EventCatagory.Warning, ex, null, DateTime.Now));
        }

        public void RecordWarning(EventLogID eventID, string description, string text = null, Dictionary<string, object> parameters = null)
        {
            Record(eventID, description, EventCatagory.Warning, text, parameters, null);
        }

        public void RecordInfo(EventLogID eventID, string description, Dictionary<string, object> parameters = null)
        {
            Record(eventID, description, EventCatagory.Information, null, parameters, null);
        }

        public void RecordHeader(EventLogID eventID, string description)
        {
            Record(eventID, description, EventCatagory.Header, null, null, null);
        }

        public void RecordDiagnostic(EventLogID eventID, string description, Dictionary<string, object> parameters)
        {
            Record(eventID, description, EventCatagory.Diagnostics, null, parameters, null);
        }

        public void RecordDiagnostic(EventLogID eventID, string description, string text = null, Dictionary<string, object> parameters = null)
        {
            Record(eventID, description, EventCatagory.Diagnostics, text, parameters, null);
        }

        public void RecordDiagnosticExt(EventLogID eventID, ExtendedLoggingCatagory catagory, string description, Dictionary<string, object> parameters = null)
        {
            EventBuilderAppend(new ExtendedEventLogEntry(eventID.ToString(), catagory, description, parameters, DateTime.Now));
        }

        /// <summary>
        /// Adds a ready made entry: kept, trimmed to the buffer limits, then handed on.
        /// </summary>
        public void EventBuilderAppend(EventLoggerEntry entry)
        {
            lock (_lockObject)
            {
                // Warnings share the error buffer and its limit. With ErrorBufferLimit 100, the
                // 101st error or warning drops the oldest of either kind.
                bool isError = entry.Type == EventCatagory.Error || entry.Type == EventCatagory.Warning;
                List<EventLoggerEntry> list = isError ? _errorEntries : _otherEntries;
                int limit = isError ? Settings.ErrorBufferLimit : Settings.LogBufferLimit;
                list.Add(entry);
                _eventList.Add(entry);
                // A limit of 0 or less keeps everything. Trimming takes from the front of the
                // buffer just added to, and removes the first equal item from the combined list.
                while (limit > 0 && list.Count > limit)
                {
                    _eventList.Remove(list[0]);
                    list.RemoveAt(0);
                }
            }
            // Raised after the lock is released, on the recording thread, so other recorders are
            // not blocked while handlers run.
            EventListChanged?.Invoke(this, new EventListChangeEventArgs(new List<EventLoggerEntry> { entry }));
        }

        public StringBuilder BuildOutput(IEnumerable<EventLoggerEntry> entries)
        {
            var stringBuilder = new StringBuilder();
            foreach (EventLoggerEntry entry in entries)
            {
                FormatEntry(entry, stringBuilder);
            }
            return stringBuilder;
        }

        public void SaveLog(string filename, IEnumerable<EventLoggerEntry> entries)
        {
            // Overwrites any existing file and writes the entries in the order given.
            File.WriteAllText(filename, BuildOutput(entries).ToString());
        }

        /// <summary>
        /// Shows the errors through the display set for this logger, then clears the log when the
        /// settings say so.
        /// </summary>
        public void DisplayEventLog(string title)
        {
            if (Display == null)
            {
                // With no display set, nothing is shown and the log is not cleared either.
                return;
            }
            Display.DisplayEventLog(title);
            if (Settings.ClearOnDisplay)
            {
                // Clearing raises EventListChanged with null arguments.
                ClearEventLog();
            }
        }

        /// <summary>
        /// One line: time, kind, ID, text and each detail as "key: value", tab separated; an
        /// exception follows on indented lines.
        /// </summary>
        internal static void FormatEntry(EventLoggerEntry entry, StringBuilder stringBuilder)
        {
            stringBuilder.Append(entry.Recorded.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            // Appending the enum prints its name; for a value with several names, such as Error
            // and Errors, that may be either name.
            stringBuilder.Append(" \t").Append(entry.Type);
            stringBuilder.Append(" \t").Append(entry.EventID);
            stringBuilder.Append(" \t").Append(entry.Description);
            if (entry.ExtendedDetails != null)
            {
                foreach (var detail in entry.ExtendedDetails)
                {
                    // Each pair becomes a tab, the key, a colon and the value, so text that
                    // Details stored under the empty key prints as ": text".
                    stringBuilder.Append(" \t" + detail.Key + ": " + detail.Value);
                }
            }
            stringBuilder.AppendLine();
            if (entry.ExceptionDetails != null)
            {
                // The exception's ToString() is split on the platform newline, blank lines are
                // dropped, and each remaining line is indented by one tab.
                foreach (string line in entry.ExceptionDetails.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    stringBuilder.AppendLine("\t" + line);
                }
            }
        }

        private void Record(EventLogID eventID, string description, EventCatagory type, string text, Dictionary<string, object> parameters, string details)
        {
            EventBuilderAppend(new EventLoggerEntry(eventID.ToString(), description, type, null, Details(text, parameters, details), DateTime.Now));
        }

        /// <summary>
        /// The parameters, with the extra text under an empty key (shown as its bare value) and the
        /// details under "Details"; null when there is nothing.
        /// </summary>
        private static Dictionary<string, object> Details(string text, Dictionary<string, object> parameters, string details)
        {
            if (text == null && details == null)
            {
                // With no text and no details, the caller's dictionary is returned as is, so null
                // stays null and no entry is added.
                return parameters;
            }
            // Otherwise a copy is filled, leaving the caller's dictionary unchanged. A parameter
            // already named "" or "Details" is overwritten by the text or the details.
            var result = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            if (text != null)
            {
                result[""] = text;
            }
            if (details != null)
            {
                result["Details"] = details;
            }
            return result;
        }
    }
}
