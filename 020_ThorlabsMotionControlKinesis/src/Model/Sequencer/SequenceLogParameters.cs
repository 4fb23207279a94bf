/*
 * Holds the settings for a sequence's log file: where it goes, how its name is built, and what
 * gets logged. SetSequenceID is the one member that raises SequenceLogParametersChanged; the plain
 * setters and Copy do not. SequenceLogFilename turns the naming flags into either a display
 * template with placeholders or the real path for a new log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceLogParameters
    {
        #region Event Handlers

        /// <summary>
        /// Notification that the properties of the sequence log file have changed.
        /// Sequence ID
        /// Sequence Log Name
        /// Sequence Log Path
        /// </summary>
        public event EventHandler SequenceLogParametersChanged;

        #endregion

#region Constructors



        /// <summary>
        /// Empty Constructor - required for serialization
        /// </summary>
        public SequenceLogParameters()
        {
            // The defaults give a date-stamped "Sequence" log under App.UserPath\Sequence Logs.
            // The ID is marked unknown, so the filename template shows a placeholder.
            SequenceID = "Sequence";
            SequenceLogName = SequenceID;
            IsSequenceIdKnown = false;
            SequenceLogPath = Path.Combine(App.UserPath, "Sequence Logs");
            DeviceAttribute = false;
            DateAttribute = true;
            IncrementAttribute = false;
            LogInfoToMainLog = true;

            EnableSequenceLog = true;
            AppendSequenceLog = false;
            LogSequenceEvents = true;
            LogDeviceEvents = true;
            LogComments = true;
            LogHeader = true;

        }


        public SequenceLogParameters(SequenceLogParameters source)
        {
            Copy(source);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Copies every setting but not the event subscribers, which stay with each instance.
        /// </summary>
        public void Copy(SequenceLogParameters source)
        {
            SequenceID = source.SequenceID;
            SequenceLogName = source.SequenceLogName;
            IsSequenceIdKnown = source.IsSequenceIdKnown;
            SequenceLogPath = source.SequenceLogPath;
            DeviceAttribute = source.DeviceAttribute;
            DateAttribute = source.DateAttribute;
            IncrementAttribute = source.IncrementAttribute;
            LogInfoToMainLog = source.LogInfoToMainLog;

            EnableSequenceLog = source.EnableSequenceLog;
            AppendSequenceLog = source.AppendSequenceLog;
            LogSequenceEvents = source.LogSequenceEvents;
            LogDeviceEvents = source.LogDeviceEvents;
            LogComments = source.LogComments;
            LogHeader = source.LogHeader;
        }
        #endregion

        #region Properties
        public string SequenceID { get; private set; }
        public string SequenceLogName { get; private set; }


        /// <summary>
        /// Requires a non-null id. Ids over 50 characters are cut to 50 for the log name, and the
        /// displayed ID adds "...": a 60-character id gives a 50-character log name and a
        /// 53-character ID. The change event is raised with null event args.
        /// </summary>
        public void SetSequenceID(string sequenceID)
        {
            SequenceLogName = sequenceID.Length > 50 ? sequenceID.Substring(0,50) : sequenceID;
            SequenceID = sequenceID.Length > 50 ? sequenceID.Substring(0, 50) + "..." : sequenceID;
            IsSequenceIdKnown = true;
            SequenceLogParametersChanged?.Invoke(this, null);
        }
        public bool IsSequenceIdKnown { get; private set; }

        public string SequenceLogPath { get; set; }

        public string SequenceLogFilename(bool actualName = false, List<string> devices = null)
        {
            // In template mode, an unknown ID shows {SequenceName} and the device list shows
            // {devices}. With an unknown ID and devices and dates on, this yields "{SequenceName}
            // {devices} {yyyy-MM-dd HH-mm-ss}.log".
            if (!actualName)
            {
                var sequenceName = IsSequenceIdKnown ? SequenceLogName : "{SequenceName}";
                if (DeviceAttribute)
                {
                    sequenceName = sequenceName + " {devices}";
                }
                // Appending keeps one fixed file name, so the date and increment suffixes apply
                // only when not appending. When both flags are set, the date wins.
                if (!AppendSequenceLog)
                {
                    if (DateAttribute)
                    { 
                       return Path.Combine(SequenceLogPath, sequenceName + " {yyyy-MM-dd HH-mm-ss}.log");
                    }

                    if (IncrementAttribute)
                    {
                        return Path.Combine(SequenceLogPath, sequenceName + "-{nnn}.log");
                    }
                }
                return Path.Combine(SequenceLogPath, sequenceName + ".log");
            }

            // Uses SequenceLogName even while the ID is unknown, so the default "Sequence" name
            // appears until SetSequenceID runs.
            var actualSequenceName = SequenceLogName;
            if ((DeviceAttribute ) && devices != null)
            {
                // Sorts the device names and joins them with a leading space and commas: devices B
                // and A add " A,B". An empty list adds nothing.
                var addition = devices.OrderBy(item => item).Aggregate("", (s, s1) => s = s + ((s == "") ? (" " + s1) : ("," + s1)));
                actualSequenceName = actualSequenceName + addition;
            }
            if (!AppendSequenceLog)
            {
                if (DateAttribute)
                {
                    return Path.Combine(SequenceLogPath, String.Format("{0} {1:yyyy-MM-dd HH-mm-ss}.log", actualSequenceName, DateTime.Now));
                }
                if (IncrementAttribute)
                {
                    // Probes -001, -002 and so on for the first name not on disk. With Run-001.log
                    // and Run-002.log present, it returns Run-003.log.
                    int increment = 1;
                    string path = Path.Combine(SequenceLogPath, String.Format("{0}-{1:D3}.log", actualSequenceName, increment));
                    while (File.Exists(path))
                    {
                        increment++;
                        path = Path.Combine(SequenceLogPath, String.Format("{0}-{1:D3}.log", actualSequenceName, increment));
                    }
                    return path;
                }
            }
            return Path.Combine(SequenceLogPath, actualSequenceName + ".log");
        }
        
        public bool DeviceAttribute { get; set; }
        public bool DateAttribute { get; set; }
        public bool IncrementAttribute { get; set; }
        public bool LogInfoToMainLog { get; set; }
       

        public bool EnableSequenceLog { get; set; }
        public bool AppendSequenceLog { get; set; }

        public bool LogSequenceEvents { get; set; }
        public bool LogDeviceEvents { get; set; }
        public bool LogComments { get; set; }

        public bool LogHeader { get; set; }

        #endregion

      
    }
}
