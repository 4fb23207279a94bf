/*
 * Routes transport log messages to the shared default event logger and tags each with a channel
 * string or a numeric event id. The public methods choose a severity by category and build the
 * message text. They then hand off to one private dispatcher or call the logger directly, and
 * diagnostic comms messages bypass the category switch.
 */
using System;
using System.Linq;
using System.Text;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class Logger
    {
        #region Fields

        private readonly int _channelID;
        private readonly string _channelStr;
        protected string _channelName = "";

        #endregion Fields

        #region Constructors

        public Logger(int channel, bool writeToDebugConsole = false)
        {
            _channelID = channel;
            // Ids below 10000000 get a "$" prefix, so channel 42 tags entries "$42" while 12345678
            // stays "12345678". The int-id overloads below use the bare number.
            _channelStr = (_channelID < 10000000 ? "$" : "") + channel.ToString();
        }

        #endregion Constructors

        #region Methods

        public void LogError(EventCatagory logCatagory, string message, Exception ex)
        {
            // Only Error and Warning pass the exception on. Every other category is logged as
            // information and the exception is dropped.
            switch (logCatagory)
            {
                case EventCatagory.Error:
                    EventLogManager.DefaultLogger.RecordError(_channelStr, message, ex);
                    break;

                case EventCatagory.Warning:
                    EventLogManager.DefaultLogger.RecordWarning(_channelStr, message, ex);
                    break;

                default:
                    EventLogManager.DefaultLogger.RecordInfo(_channelStr, message);
                    break;
            }
        }

        public void LogStatusUpdate(EventCatagory logCatagory, string message)
        {
            LogStatusUpdate(logCatagory, _channelStr, message);
        }

        public void LogStatusUpdate(EventCatagory logCatagory, int eventID, string message)
        {
            LogStatusUpdate(logCatagory, eventID.ToString(), message);
        }

        public void LogCommsUpdate(ExtendedLoggingCatagory logCatagory, int eventID, string message)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(eventID.ToString(), logCatagory, message);
        }

        public void LogCommsUpdate(ExtendedLoggingCatagory logCatagory, string message)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(_channelStr, logCatagory, message);
        }

        /// <summary>
        /// Three-argument calls inside this class, such as the two above, bind here rather than to
        /// the public four-parameter overload. C# prefers the candidate that needs no default for
        /// an optional parameter.
        /// </summary>
        private void LogStatusUpdate(EventCatagory logCatagory, string eventID, string message)
        {
            DateTime time = DateTime.Now;
            // Error and Warning entries get fixed titles. Builder appends to the event builder
            // instead of recording directly, and categories not listed are ignored.
            switch (logCatagory)
            {
                case EventCatagory.Error:
                    EventLogManager.DefaultLogger.RecordError(eventID, "Transport Error", message, null);
                    break;

                case EventCatagory.Warning:
                    EventLogManager.DefaultLogger.RecordWarning(eventID, "Transport Warning", message);
                    break;

                case EventCatagory.Diagnostic:
                    EventLogManager.DefaultLogger.RecordDiagnostic(eventID, message);
                    break;

                case EventCatagory.Builder:
                    EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(eventID, message, EventCatagory.Builder, null, null, DateTime.Now));
                    break;

                case EventCatagory.Information:
                    EventLogManager.DefaultLogger.RecordInfo(eventID, message);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Builds "message: name - message2". The name is added only when requested and non-empty,
        /// and the tail only when message2 is not null; for example, ("Open", "ok", true) with name
        /// "A" gives "Open: A - ok", logged under the channel string.
        /// </summary>
        public void LogStatusUpdate(EventCatagory logCatagory, string message, string message2, bool name = false)
        {
            var sb = new StringBuilder(message);
            if (name)
            {
                if (!String.IsNullOrEmpty(_channelName))
                {
                    sb.Append(": ");
                    sb.Append(_channelName);
                }
            }

            if (message2 != null)
            {
                sb.Append(" - ");
                sb.Append(message2);
            }
            LogStatusUpdate(logCatagory, sb.ToString());
        }

        public void LogWarning(string message)
        {
            EventLogManager.DefaultLogger.RecordWarning(_channelStr, "Transport Warning", message);
        }

        #endregion Methods
    }
}
