using System;
using System.IO;
using System.Text;

namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// Writes the entries of the logger it is attached to into a text file, one formatted entry
    /// at a time.
    /// </summary>
    public class FileLogger
    {
        private readonly object _lockObject = new object();
        private Action<EventLoggerEntry, StringBuilder> _formatter = EventLogger.FormatEntry;
        private StreamWriter _writer;
        private EventLogger _source;

        private readonly string _filename;

        /// <summary>
        /// The logger name is the name the file logger is created under in EventLogManager.
        /// </summary>
        public FileLogger(string loggerName, string filename)
        {
            _filename = filename;
        }

        public void SetAlternateFormatter(Action<EventLoggerEntry, StringBuilder> formatter)
        {
            _formatter = formatter ?? EventLogger.FormatEntry;
        }

        /// <summary>
        /// Opens the file, adding to what it holds when append is set, otherwise starting it afresh.
        /// </summary>
        public void StartLogging(bool append)
        {
            lock (_lockObject)
            {
                _writer?.Dispose();
                string folder = Path.GetDirectoryName(_filename);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                _writer = new StreamWriter(_filename, append) { AutoFlush = true };
            }
        }

        internal void StopLogging()
        {
            lock (_lockObject)
            {
                _writer?.Dispose();
                _writer = null;
            }
            Attach(null);
        }

        internal void Attach(EventLogger logger)
        {
            if (_source != null)
            {
                _source.EventListChanged -= OnEventListChanged;
            }
            _source = logger;
            if (_source != null)
            {
                _source.EventListChanged += OnEventListChanged;
            }
        }

        private void OnEventListChanged(object sender, EventListChangeEventArgs e)
        {
            if (e?.EventList == null)
            {
                return;
            }
            var stringBuilder = new StringBuilder();
            foreach (EventLoggerEntry entry in e.EventList)
            {
                _formatter(entry, stringBuilder);
            }
            lock (_lockObject)
            {
                _writer?.Write(stringBuilder.ToString());
            }
        }
    }
}
