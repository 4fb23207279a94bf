/*
 * A generic data logger built on two timers. The log timer calls GetLogItem every LogInterval ms
 * and adds the item to an observable collection and to a pending batch. The update timer fires
 * every UpdateInterval ms; it takes the batch, appends it to the stream file when streaming is on,
 * and raises a NewData event. The collection, the batch and the first-index marker are guarded by
 * locking on _dataCollection, and file writes are serialised on _fileLockObject. Subclasses create
 * items and format them as text, and DataLoggerAccessor supplies the columns for saving and checks
 * the title line when loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DataLogger.DataLogger
{
    /// <summary>
    /// T must be cloneable so that CloneData can hand out copies, and indexed so that events and
    /// FindIndexEx can report an item's Index.
    /// </summary>
    public abstract class DataLogger<T>: DataLogger, IDisposable where T : class, IIndexedItem, ICloneable
    {
        #region Private Members
        private Timer _logTimer;
        private Timer _updateTimer;
        private DateTime _logStartTime;
        private int _logInterval;
        private int _maxReadings;
        private bool _isRunning;
        private MaxReadingModes _maxReadingMode;
        private int _updateInterval;
        private bool _streamDataToFile;
        private string _streamDataFile;
        /// <summary>
        /// Counter behind NextIndex; ClearData resets it to 0.
        /// </summary>
        private ulong _indexCounter;
        /// <summary>
        /// Set to the Index of the oldest remaining item when RemoveFirst trims the collection,
        /// passed out with the next NewData event and then reset to null.
        /// </summary>
        private ulong? _firstIndex;
        /// <summary>
        /// Items logged since the last update tick. The update callback takes the list and sets
        /// this to null, and the log callback creates a new list when it next adds an item.
        /// </summary>
        private List<T> _newData;

        /// <summary>
        /// Holds every logged item and also serves as the lock object for _newData and _firstIndex.
        /// </summary>
        private readonly ObservableCollection<T> _dataCollection;
        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds one item from the separator-split fields of a loaded line; LoadData passes a
        /// 1-based row counter as the id.
        /// </summary>
        public abstract T FromString(string[] souce, ulong id);
        /// <summary>
        /// Formats one item as a line for the streamed file.
        /// </summary>
        public abstract string ToOutputString(T item);
        /// <summary>
        /// Text written at the top of both the streamed file and the file written by SaveData.
        /// </summary>
        public abstract string BuildHeader();

        #endregion

        #region Construction

        public DataLogger()
        {
            _indexCounter = 0;
            // Both intervals are in milliseconds and are read when StartLogging creates the
            // timers.
            LogInterval = 250;  // log data with an interval
            UpdateInterval = 1000;  // update UI with a timer.
            _dataCollection = new ObservableCollection<T>();
        }

        ~DataLogger()
        {
            // The finaliser passes false, so it only marks the object disposed and does not stop
            // any timers.
            Dispose(false);
        }

        #endregion

        #region IDisposable Members
        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                //Stop running timer
                StopLogging();

                //Wait some time that the callback functions get a chance to finish.
                Thread.Sleep(2 * LogInterval);
            }

            disposed = true;
        }
        #endregion

        #region Public Events

        public event EventHandler<DataLoggingEventArgs > DataLoggingUpdate;
        /// <summary>
        /// StateChange is sent as DataLoggingStateEventArgs; the other three are sent as
        /// DataLoggingDataEventArgs.
        /// </summary>
        public enum DataLoggingEventType
        {
            StateChange,
            NewData,
            ClearData,
            RefreshData
        }

        public abstract class DataLoggingEventArgs :EventArgs
        {
            protected DataLoggingEventArgs(DataLoggingEventType eventType)
            {
                EventType = eventType;
            }

            public DataLoggingEventType EventType { get; private set; }
        }

        public class DataLoggingStateEventArgs : DataLoggingEventArgs
        {
            public DataLoggingStateEventArgs(bool isRunning) : base( DataLoggingEventType.StateChange)
            {
                IsRunning = isRunning;
            }

            public bool IsRunning { get; private set; }
        }


        public class DataLoggingDataEventArgs : DataLoggingEventArgs
        {
            /// <summary>
            /// DataCount is the collection size when the event was built. NewData is null for
            /// ClearData and RefreshData events.
            /// </summary>
            public DataLoggingDataEventArgs(DataLoggingEventType eventType,int dataCount, TimeSpan duration, List<T> newData = null, ulong? firstIndex = null) : base(eventType)
            {
                DataCount = dataCount;
                NewData = newData;
                FirstIndex = firstIndex;
                Duration = duration;
            }
            public int DataCount { get; private set; }
            public List<T> NewData { get; private set; }
            public ulong? FirstIndex { get; private set; }
            public TimeSpan Duration { get; private set; }
        }

        #endregion

        #region Private Properties

        protected ulong NextIndex
        {
            // Post-increment returns the current value and then advances it, so the first call
            // after ClearData returns 0.
            get { return _indexCounter++; }
        }
        #endregion

        #region Public Properties

        public int UpdateInterval
        {
            get { return _updateInterval; }
            set
            {
                _updateInterval = value;
                RaisePropertyChanged(() => UpdateInterval);
            }
        }

        public int LogInterval
        {
            get { return _logInterval; }
            set
            {
                _logInterval = value;
                RaisePropertyChanged(() => LogInterval);
            }
        }

        public int MaxReadings
        {
            get { return _maxReadings; }
            set
            {
                _maxReadings = value;
                RaisePropertyChanged(() => MaxReadings);
            }
        }
        public MaxReadingModes MaxReadingMode
        {
            get { return _maxReadingMode; }
            set
            {
                _maxReadingMode = value;
                RaisePropertyChanged(() => MaxReadingMode);
            }
        }

        public string StreamDataFile
        {
            get { return _streamDataFile; }
            set
            {
                _streamDataFile = value;
                RaisePropertyChanged(() => StreamDataFile);
            }
        }

        public bool StreamDataToFile
        {
            get { return _streamDataToFile; }
            set
            {
                _streamDataToFile = value;
                RaisePropertyChanged(() => StreamDataToFile);
            }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            private set
            {
                _isRunning = value;
                RaisePropertyChanged(() => IsRunning);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base returns null, and the log callback adds whatever is returned, null included, so
        /// subclasses override this to take a reading. logTime is the time elapsed since the log
        /// start.
        /// </summary>
        protected virtual T GetLogItem(TimeSpan logTime)
        {
            return null;
        }
        #endregion

        #region Public Methods

        private readonly object _fileLockObject = new object();

        /// <summary>
        /// With restart true, the stream file is deleted and a new header is written, the data is
        /// cleared and the start time is reset. With restart false, the existing data and start
        /// time are kept, so logged times carry on from the earlier start. Both timers first fire
        /// after one full interval.
        /// </summary>
        public void StartLogging(bool restart)
        {
            if (IsRunning)
                return;

            if (restart)
            {
                if (StreamDataToFile)
                {
                    if (File.Exists(StreamDataFile))
                    {
                        File.Delete(StreamDataFile);
                    }
                    SaveHeader(StreamDataFile);
                }

                ClearData();
                _logStartTime = DateTime.Now;
            }
            _logTimer = new Timer(OnLogTimerCallback, this, LogInterval, LogInterval);
            _updateTimer = new Timer(OnUpdateTimerCallback, this, UpdateInterval, UpdateInterval);
            IsRunning = true;
            _newData = new List<T>();
            Broadcast();

        }

        public void StopLogging()
        {
            if (!IsRunning)
                return;

            // The timers are disposed first. The update callback is then called directly so that
            // the last partial batch still reaches the file and the listeners before the state
            // event is sent.
            _logTimer.Dispose();
            _logTimer = null;
            _updateTimer.Dispose();
            _updateTimer = null;
            IsRunning = false;
            OnUpdateTimerCallback(this);
            Broadcast();
        }

        /// <summary>
        /// Resets the index counter and first-index marker under the lock, then raises a ClearData
        /// event with zero duration. The pending batch is left as it is.
        /// </summary>
        public void ClearData()
        {
            lock (_dataCollection)
            {
                _indexCounter = 0;
                _firstIndex = null;
                _dataCollection.Clear();
            }
            Broadcast(DataLoggingEventType.ClearData, new TimeSpan());
        }

        public List<T> CloneData()
        {
            lock (_dataCollection)
            {
                // Each item is cloned; any Clone result that is not a T becomes null through the
                // as cast.
                return _dataCollection.Select(item => item.Clone() as T).ToList();

            }
        }

        public virtual ulong FindIndex(TimeSpan ts)
        {
            lock (_dataCollection)
            {
                return FindIndexEx(_dataCollection, ts);
            }
        }
        /// <summary>
        /// The base ignores ts and returns the first item's Index. First throws
        /// InvalidOperationException when the collection is empty.
        /// </summary>
        protected virtual ulong FindIndexEx(ObservableCollection<T> data, TimeSpan ts)
        {
            return data.First().Index;
        }



        public virtual T GetLastItem()
        {
            lock (_dataCollection)
            {
                return _dataCollection.LastOrDefault();
            }
        }

        public virtual T GetFirstItem()
        {
            lock (_dataCollection)
            {
                return _dataCollection.FirstOrDefault();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a "[Log Settings]" block with one "Name:" + separator + value line per setting
        /// and a blank line after it; with separator "\t" the first line is "LogInterval:\t250".
        /// </summary>
        protected string LogSettings(string separator)
        {
            var str = new StringBuilder();
            str.AppendLine("[Log Settings]");
            str.AppendFormat("LogInterval:{0}{1}{2}", separator,LogInterval, Environment.NewLine);
            str.AppendFormat("MaxReadings:{0}{1}{2}", separator, MaxReadings, Environment.NewLine);
            str.AppendFormat("MaxReadingMode:{0}{1}{2}", separator, MaxReadingMode, Environment.NewLine);
            str.AppendFormat("UpdateInterval:{0}{1}{2}", separator, UpdateInterval, Environment.NewLine);
            str.AppendLine();
            return str.ToString();
        }
        /// <summary>
        /// A bare file name with no folder goes into the user's Personal folder, and the folder is
        /// created if it is missing. The file is overwritten, not appended to, and every exception
        /// is swallowed, so a failed write gives no signal.
        /// </summary>
        public void SaveHeader(string path)
        {
            try
            {
                var folder = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    path = Path.Combine(folder, path);
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                lock (_fileLockObject)
                {
                    try
                    {
                        using (var wr = new StreamWriter(path))
                        {
                            //Save file as csv type
                            wr.WriteLine(BuildHeader());

                            wr.Flush();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends one line per item. A null or empty batch writes nothing, a bare file name
        /// resolves to the Personal folder as in SaveHeader, and errors are swallowed.
        /// </summary>
        private void AppendData(string filename, List<T> data)
        {
            if (data == null || data.Count == 0)
                return;

            lock (_fileLockObject)
            {
                try
                {
                    if (string.IsNullOrEmpty(Path.GetDirectoryName(filename)))
                        filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
                    using (var wr = new StreamWriter(filename, true))
                    {
                        //Save file as csv type
                        foreach (var item in data)
                        {
                            wr.WriteLine(ToOutputString(item));
                        }
                        wr.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }
        }


        public string SaveData(string path, DataLoggerAccessor<T> accessor)
        {
            try
            {
                // Snapshotting through CloneData means the collection lock is released before any
                // file I/O starts.
                IEnumerable<T> data = CloneData();

                lock (_fileLockObject)
                {
                    using (var wr = new StreamWriter(path))
                    {
                        wr.WriteLine(BuildHeader());

                        foreach (var item in data)
                        {
                            wr.WriteLine(accessor.BuildValues(item));
                        }
                        wr.Flush();
                    }
                }
                // Success and failure are both reported as a message string, not as an exception.
                return string.Format("{0} saved succesfully", path);
            }
            catch (Exception)
            {
                return string.Format("Error saving {0}", path);
            }
        }
        public string LoadData(string path,DataLoggerAccessor<T> accessor)
        {
            try
            {
                // Loading is refused while the timers are running, because loading clears and
                // refills the same collection.
                if (IsRunning)
                    return "Cannot Load file while running";

                ClearData();

                using (StreamReader reader = new StreamReader(path))
                {
                    string line;
                    // Skips every line up to the first one that starts with "[Data]"; the line
                    // right after it holds the column titles.
                    do
                    {
                        line = reader.ReadLine();
                    } while (line != null && !line.StartsWith("[Data]"));

                    if(line == null)
                        throw new EndOfStreamException("End of file encountered");
                    
                    line = reader.ReadLine();//get titles strings

                    //confirm the rest of the file is data indicated by the title strings
                    if (accessor.ConfirmTitles(line))
                    {
                        ulong count = 1;
                        string separator = accessor.Separator;
                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();
                            if (!string.IsNullOrEmpty(line))
                            {
                                // Empty fields are dropped by the split, so a row with a blank
                                // value passes fewer fields to FromString.
                                var values = line.Split(new[] { separator },StringSplitOptions.RemoveEmptyEntries);
                                var dat = FromString(values, count++);
                                _dataCollection.Add(dat);

                            }
                        }
                    }
                    // If no rows were loaded, First throws here and the method returns the error
                    // message.
                    Broadcast(DataLoggingEventType.RefreshData, new TimeSpan(), null, _dataCollection.First().Index);
                }
                return string.Format("{0} loaded succesfully", path);
            }
            catch (Exception )
            {
                return string.Format("Error loading {0}", path);
            }

        }

        /// <summary>
        /// Raises a StateChange event carrying the current IsRunning value.
        /// </summary>
        private void Broadcast()
        {
            if (DataLoggingUpdate!=null)
            {
                DataLoggingEventArgs args;
                lock (_dataCollection)
                {
                    args = new DataLoggingStateEventArgs(IsRunning);
                }
                DataLoggingUpdate(this, args);
            }
        }

        /// <summary>
        /// The args, including the count, are built under the lock, and the handler is invoked
        /// after the lock is released.
        /// </summary>
        private void Broadcast(DataLoggingEventType eventType, TimeSpan duration, List<T> newData = null, ulong? firstIndex =null)
        {
            if (DataLoggingUpdate != null)
            {
                DataLoggingEventArgs args;
                lock (_dataCollection)
                {
                    args = new DataLoggingDataEventArgs(eventType, _dataCollection.Count, duration, newData,firstIndex);
                }
                DataLoggingUpdate(this, args);
            }
        }


        /// <summary>
        /// Swaps out the batch and first-index marker under the lock, so the log callback starts a
        /// new list. The file write and the event happen outside the lock. newdata is null when
        /// nothing was logged since the last tick; AppendData skips it, and the event then carries
        /// null.
        /// </summary>
        private void OnUpdateTimerCallback(object state)
        {
            List<T> newdata;
            ulong? firstindex;
            lock (_dataCollection)
            {
                newdata = _newData;
                firstindex = _firstIndex;
                _newData = null;
                _firstIndex = null;
            }

            if (StreamDataToFile)
                AppendData(StreamDataFile, newdata);
            // Duration is the time elapsed since _logStartTime, the time last set by a restart.
            Broadcast(DataLoggingEventType.NewData, DateTime.Now - _logStartTime, newdata, firstindex);
        }

        private void OnLogTimerCallback(object state)
        {
            // Sampling, adding to the collection and batch, and trimming all happen under one
            // lock, so readers never see a partly trimmed collection.
            lock (_dataCollection)
            {
                var newdata = GetLogItem( DateTime.Now - _logStartTime);
                _dataCollection.Add(newdata);

                if (_newData == null)
                    _newData = new List<T>();
                _newData.Add(newdata);

                // With MaxReadings 100 and RemoveFirst, adding the 100th item removes one, leaving
                // 99; after a trim the collection holds MaxReadings - 1 items. The Count > 1 check
                // always keeps at least one item, even when MaxReadings is 0 or 1.
                if (_dataCollection.Count >= MaxReadings)
                {
                    switch (MaxReadingMode)
                    {
                        case MaxReadingModes.Stop:
                            StopLogging();
                            break;
                        case MaxReadingModes.RemoveFirst:
                            while (_dataCollection.Count > 1 && _dataCollection.Count >= MaxReadings)
                            {
                                _dataCollection.RemoveAt(0);
                                // Records the new oldest Index so that the next NewData event can
                                // tell listeners which items were dropped.
                                _firstIndex = _dataCollection[0].Index;
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
