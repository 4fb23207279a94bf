using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// One log entry: source ID, text, kind, optional exception and key/value details.
    /// </summary>
    public class EventLoggerEntry
    {
        /// <summary>
        /// Stamped with local time.
        /// </summary>
        public EventLoggerEntry(string eventID, string description, EventCatagory type)
            : this(eventID, description, type, null, null, DateTime.Now)
        {
        }

        /// <summary>
        /// The details dictionary is kept as given.
        /// </summary>
        public EventLoggerEntry(string eventID, string description, EventCatagory type, Exception exceptionDetails, Dictionary<string, object> extendedDetails, DateTime recorded)
        {
            EventID = eventID;
            Description = description;
            Type = type;
            ExceptionDetails = exceptionDetails;
            ExtendedDetails = extendedDetails;
            Recorded = recorded;
        }

        public string EventID { get; }

        public string Description { get; }

        public EventCatagory Type { get; }

        public Exception ExceptionDetails { get; }

        public Dictionary<string, object> ExtendedDetails { get; }

        public DateTime Recorded { get; }

        public override string ToString()
        {
            // Space separated on one line, unlike the tab separated FormatEntry; an exception adds
            // only its message, not the stack trace.
            string text = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}", Recorded, Type, EventID, Description);
            if (ExtendedDetails != null && ExtendedDetails.Any())
            {
                // The empty key shows as its bare value and others as "key - value": {"": "x",
                // "Axis": 1} gives " (x, Axis - 1)".
                text += " (" + string.Join(", ", ExtendedDetails.Select(item => string.IsNullOrEmpty(item.Key) ? Convert.ToString(item.Value) : item.Key + " - " + item.Value)) + ")";
            }
            if (ExceptionDetails != null)
            {
                text += " " + ExceptionDetails.Message;
            }
            return text;
        }
    }

    /// <summary>
    /// An extended diagnostics entry with its sub kind.
    /// </summary>
    public class ExtendedEventLogEntry : EventLoggerEntry
    {
        /// <summary>
        /// The base kind is always ExtendedDiagnostics, with no exception.
        /// </summary>
        public ExtendedEventLogEntry(string eventID, ExtendedLoggingCatagory extendedType, string description, Dictionary<string, object> extendedDetails, DateTime recorded)
            : base(eventID, description, EventCatagory.ExtendedDiagnostics, null, extendedDetails, recorded)
        {
            ExtendedType = extendedType;
        }

        public ExtendedLoggingCatagory ExtendedType { get; }
    }
}
