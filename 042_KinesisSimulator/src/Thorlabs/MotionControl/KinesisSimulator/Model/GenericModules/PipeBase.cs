/*
 * Shared base for the pipe client and server. It converts byte arrays to and from a "DATA(..)" hex
 * text form and writes log entries to the default event logger, tagged with a string built from
 * the pipe id. It also raises status and message events, which subclasses fire through protected
 * helpers. Disposal goes through a virtual Dispose(bool), which SuperPipeClient and
 * SuperPipeServer override to release their own pipes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public abstract class PipeBase : IDisposable
    {
        protected string _pipeName = "";
        private readonly int _pipeID;
        private readonly string _pipeIDStr;

        protected PipeBase(int pipeID)
        {
            _pipeID = pipeID;
            // Ids below 10000000 get a "$" prefix for the log tag, so 42 becomes "$42" while
            // 12345678 stays "12345678".
            _pipeIDStr = ((_pipeID < 10000000) ? "$" : "") + pipeID;
        }

        /// <summary>
        /// Writes each byte as two upper-case hex digits separated by commas inside "DATA(...)", so
        /// {0x0A, 0xFF} gives "DATA(0A,FF)" and an empty array gives "DATA()".
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 5);
            sb.Append("DATA(");
            foreach (byte b in bytes)
            {
                sb.AppendFormat("{0:X2},", b);
            }
            var str = sb.ToString();
            if (str.EndsWith(",")) str = str.Remove(str.Length - 1, 1);
            str += ")";
            return str;
        }

        /// <summary>
        /// Inverse of BytesToString. Returns null for null, empty or unframed text. Note that
        /// "DATA()" gives an empty array.
        /// </summary>
        public static byte[] StringToBytes(string str)
        {
            if (string.IsNullOrEmpty(str)) return null;
            if (!str.StartsWith("DATA(") || !str.EndsWith(")")) return null;
            if (str.Length == 6) return new byte[0];
            // Strips the five-character "DATA(" prefix and the closing bracket, then parses each
            // comma-separated field as hex, so "DATA(0A,FF)" returns {0x0A, 0xFF}; a field that is
            // not a hex byte makes byte.Parse throw.
            return str.Substring(5, str.Length - 6).Split(',').AsEnumerable().Select(s => byte.Parse(s, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>
        /// Error and Warning entries carry the exception; any other category is recorded as
        /// information without it, and all are tagged with _pipeIDStr.
        /// </summary>
        public void LogError(EventCatagory logCatagory, string message, Exception ex)
        {
            switch (logCatagory)
            {
                case EventCatagory.Error:
                    EventLogManager.DefaultLogger.RecordError(_pipeIDStr, message, ex);
                    break;
                case EventCatagory.Warning:
                    EventLogManager.DefaultLogger.RecordWarning(_pipeIDStr, message, ex);
                    break;
                default:
                    EventLogManager.DefaultLogger.RecordInfo(_pipeIDStr, message);
                    break;
            }
        }

        public void LogStatusUpdate(EventCatagory logCatagory, string message)
        {
            LogStatusUpdate(logCatagory, _pipeIDStr, message);
        }

        public void LogStatusUpdate(EventCatagory logCatagory, int eventID, string message)
        {
            LogStatusUpdate(logCatagory, eventID.ToString(), message);
        }

        protected void LogCommsUpdate(ExtendedLoggingCatagory logCatagory, int eventID, string message)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(eventID.ToString(), logCatagory, message);
        }

        /// <summary>
        /// Error and Warning get a fixed "Pipe Error" or "Pipe Warning" title with the text as
        /// detail, and StatusDetail is appended to the logger's event builder with the current
        /// time. A category not listed here logs nothing.
        /// </summary>
        private void LogStatusUpdate(EventCatagory logCatagory, string eventID, string message)
        {
            switch (logCatagory)
            {
                case EventCatagory.Error:
                    EventLogManager.DefaultLogger.RecordError(eventID, "Pipe Error", message);
                    break;

                case EventCatagory.Warning:
                    EventLogManager.DefaultLogger.RecordWarning(eventID, "Pipe Warning", message);
                    break;

                case EventCatagory.Comms:
                    EventLogManager.DefaultLogger.RecordDiagnostic(eventID, message);
                    break;

                case EventCatagory.StatusDetail:
                    EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(eventID, message,
                        EventCatagory.StatusDetail, null, null, DateTime.Now));
                    break;
                case EventCatagory.Information:
                    EventLogManager.DefaultLogger.RecordInfo(eventID, message);
                    break;
            }
        }

        /// <summary>
        /// Builds "message: name - message2", leaving out the name when name is false or _pipeName
        /// is empty, and the tail when message2 is null. For example ("Registering ID", "7", true)
        /// with _pipeName "P" logs "Registering ID: P - 7".
        /// </summary>
        protected void LogStatusUpdate(EventCatagory logCatagory, string message, string message2, bool name)
        {
            StringBuilder sb = new StringBuilder(message);
            if (name && !string.IsNullOrEmpty(_pipeName))
            {
                sb.Append(": ");
                sb.Append(_pipeName);
            }

            if (message2 != null)
            {
                sb.Append(@" - ");
                sb.Append(message2);
            }
            LogStatusUpdate(logCatagory,sb.ToString());
        }
        #region Message Update Support

        public delegate void PipeStatusChangeDelegate(object sender, PipeStatus? status, PipeMessage type);
        public delegate void PipeMessageDelegate(object sender, string message);

        public enum PipeStatus
        {
            Disconnected,
            WaitingForConnection,
            ConnectedForRead,
            ConnectedForWrite
        }

        public enum PipeMessage
        {
            Status,
            Error
        }

        public event PipeMessageDelegate PipeMessageUpdate;

        public event PipeStatusChangeDelegate PipeStatusUpdate;

        /// <summary>
        /// Both broadcasts run the handlers synchronously on the calling thread and do nothing when
        /// there are no subscribers.
        /// </summary>
        protected void BroadcastStatusUpdate(PipeStatus? status, PipeMessage type = PipeMessage.Status)
        {
            PipeStatusUpdate?.Invoke(this, status, type);
        }

        protected void BroadcastMessageUpdate(String message)
        {
            PipeMessageUpdate?.Invoke(this, message);
        }

        #endregion

        private bool disposed;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing) GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Goes through the virtual overload, so the subclass override releases its pipe; the
        /// finalizer calls the same overload with false.
        /// </summary>
        public void Dispose()
        {
            if (!disposed) Dispose(true);
        }

        ~PipeBase()
        {
            Dispose(false);
        }

        public abstract bool IsRunning { get; }
    }
}
