using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// Owns the default logger and the named loggers (one per sequence run) with their files.
    /// </summary>
    public static class EventLogManager
    {
        public class LoggerStateEventArgs : EventArgs
        {
            public LoggerStateEventArgs(string sequenceID, bool sequenceState)
            {
                SequenceID = sequenceID;
                SequenceState = sequenceState;
            }

            public string SequenceID { get; }

            /// <summary>
            /// True when the logger started, false when it stopped.
            /// </summary>
            public bool SequenceState { get; }
        }

        private static readonly object _lockObject = new object();
        private static readonly Dictionary<string, EventLogger> _loggers = new Dictionary<string, EventLogger>();
        private static readonly Dictionary<string, FileLogger> _fileLoggers = new Dictionary<string, FileLogger>();

        public static event EventHandler<LoggerStateEventArgs> LoggerStateChanged;

        public static EventLogger DefaultLogger { get; } = new EventLogger(string.Empty);

        /// <summary>
        /// Sets the buffer limits of the default logger and starts its file at logPath, after
        /// moving earlier files along ("X.Log" to "X.1.Log" and so on) so that at most
        /// logFileLimit files are kept.
        /// </summary>
        public static void InitializeDefaultLogger(string logPath, int logFileLimit, int logBufferLimit, int errorBufferLimit)
        {
            DefaultLogger.Settings.LogBufferLimit = logBufferLimit;
            DefaultLogger.Settings.ErrorBufferLimit = errorBufferLimit;
            string folder = Path.GetDirectoryName(logPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            for (int index = Math.Max(logFileLimit - 1, 0); index >= 1; index--)
            {
                string older = RolledName(logPath, index);
                string newer = index == 1 ? logPath : RolledName(logPath, index - 1);
                if (index == logFileLimit - 1 && File.Exists(older))
                {
                    File.Delete(older);
                }
                if (File.Exists(newer))
                {
                    File.Move(newer, older);
                }
            }
            var fileLogger = new FileLogger(DefaultLogger.LoggerName, logPath);
            lock (_lockObject)
            {
                if (_fileLoggers.TryGetValue(DefaultLogger.LoggerName, out FileLogger previous))
                {
                    previous.StopLogging();
                }
                _fileLoggers[DefaultLogger.LoggerName] = fileLogger;
            }
            fileLogger.Attach(DefaultLogger);
            fileLogger.StartLogging(false);
        }

        /// <summary>
        /// Closes every log file; the loggers keep their entries.
        /// </summary>
        public static void ShutDown()
        {
            List<FileLogger> fileLoggers;
            lock (_lockObject)
            {
                fileLoggers = _fileLoggers.Values.ToList();
                _fileLoggers.Clear();
                foreach (EventLogger logger in _loggers.Values)
                {
                    logger.Enabled = false;
                }
            }
            fileLoggers.ForEach(item => item.StopLogging());
        }

        /// <summary>
        /// The named logger, made when absent if create is set (null otherwise).
        /// </summary>
        public static EventLogger EventLogger(string loggerName, bool create = true)
        {
            lock (_lockObject)
            {
                if (!_loggers.TryGetValue(loggerName, out EventLogger logger) && create)
                {
                    logger = new EventLogger(loggerName);
                    _loggers[loggerName] = logger;
                }
                return logger;
            }
        }

        /// <summary>
        /// True between CreateLogger and StopLogger for that name.
        /// </summary>
        public static bool IsLoggerEnabled(string loggerName)
        {
            lock (_lockObject)
            {
                return loggerName != null && _loggers.TryGetValue(loggerName, out EventLogger logger) && logger.Enabled;
            }
        }

        /// <summary>
        /// Starts the named logger writing to the file logger. With append an existing logger of
        /// that name keeps its entries, otherwise a new one replaces it.
        /// </summary>
        public static void CreateLogger(string loggerName, FileLogger fileLogger, bool append)
        {
            EventLogger logger;
            lock (_lockObject)
            {
                if (!append || !_loggers.TryGetValue(loggerName, out logger))
                {
                    logger = new EventLogger(loggerName);
                    _loggers[loggerName] = logger;
                }
                if (_fileLoggers.TryGetValue(loggerName, out FileLogger previous))
                {
                    previous.StopLogging();
                }
                _fileLoggers[loggerName] = fileLogger;
                logger.Enabled = true;
            }
            fileLogger.Attach(logger);
            LoggerStateChanged?.Invoke(null, new LoggerStateEventArgs(loggerName, true));
        }

        /// <summary>
        /// Closes the named logger's file; remove also forgets the logger.
        /// </summary>
        public static void StopLogger(string loggerName, bool remove)
        {
            FileLogger fileLogger;
            lock (_lockObject)
            {
                if (_loggers.TryGetValue(loggerName, out EventLogger logger))
                {
                    logger.Enabled = false;
                }
                if (_fileLoggers.TryGetValue(loggerName, out fileLogger))
                {
                    _fileLoggers.Remove(loggerName);
                }
                if (remove)
                {
                    _loggers.Remove(loggerName);
                }
            }
            fileLogger?.StopLogging();
            LoggerStateChanged?.Invoke(null, new LoggerStateEventArgs(loggerName, false));
        }

        private static string RolledName(string logPath, int index)
        {
            return Path.Combine(Path.GetDirectoryName(logPath) ?? string.Empty, Path.GetFileNameWithoutExtension(logPath) + "." + index + Path.GetExtension(logPath));
        }
    }
}
