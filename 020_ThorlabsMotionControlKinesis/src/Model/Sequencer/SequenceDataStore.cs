/*
 * Stores per-sequence cycle and run counters in an XML file under the user's local application
 * data folder, through one shared instance. The constructor reads the file once. Reads and updates
 * then work on the in-memory SequenceDataXML, and updates write the whole document back unless the
 * caller passes save = false. Access to the data and the file goes through _lockObject, and load
 * or save errors are logged rather than thrown.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceDataStore
    {
        #region Singleton

        private static SequenceDataStore _instance;
        private static object _instanceLock = new object();
        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops a
        /// second construction when two threads pass the outer check together.
        /// </summary>
        public static SequenceDataStore Instance
        {
            get
            {
                // lock till the first instance is created
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SequenceDataStore();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region Variables

        private SequenceDataXML _data;

        private readonly string _filePath;

        #endregion

        #region Constructors

        private readonly object _lockObject = new object();

        /// <summary>
        /// Singleton constructor.
        /// </summary>
        protected SequenceDataStore()
        {
            lock (_lockObject)
            {
                try
                {
                    string applicationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), App.Company, "Motion Control","Kinesis");
                    _filePath = Path.Combine(applicationPath, "SequenceData.xml");
                    // Starts from an empty document. A missing file, or a read that throws before
                    // the assignment below, leaves this usable store in place.
                    _data = new SequenceDataXML(1);
                    if (File.Exists(_filePath))
                    {

                        using (Stream reader = File.Open(_filePath, FileMode.Open, FileAccess.Read))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SequenceDataXML));
                            _data = (SequenceDataXML)serializer.Deserialize(reader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(6), "Error Loading Sequence Data", ex, null, _filePath);
                }
            }
        }
        #endregion

        #region Public Methods


        public void Save()
        {
            // The update methods call Save while already holding this lock. Monitor locks are
            // re-entrant on the same thread, so the nested lock does not block.
            lock (_lockObject)
            {
                try
                {
                    string folderPath = Path.GetDirectoryName(_filePath);
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    // FileMode.Create truncates an existing file before the document is serialized
                    // into it.
                    using (Stream sequenceFile = File.Open(_filePath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SequenceDataXML));
                        serializer.Serialize(sequenceFile, _data);
                    }
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9), "Error Saving Sequence Data", ex, null, _filePath);
                }
            }
        }

        /// <summary>
        /// Takes no lock itself, and its callers call it inside _lockObject.
        /// </summary>
        private SequenceDataItem FindSequenceData(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            return _data.FindSequenceData(path);
        }
        
        /// <summary>
        /// Returns 0 for an empty path or for a path with no record, so a missing record reads the
        /// same as a zero count.
        /// </summary>
        public int GetCycleCount(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return 0;
            }

            lock (_lockObject)
            {
                SequenceDataItem sequenceData = FindSequenceData(path);
                if (sequenceData != null)
                {
                    return sequenceData.CycleCounter;
                }
                return 0;
            }
        }

        public int GetRunCounter(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return 0;
            }
            lock (_lockObject)
            {
                SequenceDataItem sequenceData = FindSequenceData(path);
                if (sequenceData != null)
                {
                    return sequenceData.RunCounter;
                }

                return 0;
            }
        }

        /// <summary>
        /// An empty path is ignored without error. The append flag is passed to SequenceDataXML
        /// unchanged. Passing save = false keeps the change in memory until a later Save.
        /// </summary>
        public void UpdateCycleCount(string path,int cycleCount, bool append = true, bool save = true)
        {
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            lock (_lockObject)
            {
                _data.UpdateCycleCount(path, cycleCount, append);
                if (save)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateCycleCount, for the run counter.
        /// </summary>
        public void UpdateRunCount(string path, int runCount, bool append = true, bool save = true)
        {
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            lock (_lockObject)
            {
                _data.UpdateRunCount(path, runCount, append);
                if (save)
                {
                    Save();
                }
            }
        }

        #endregion
    }
}
