/*
 * Loads a tab-separated sequence log file on a BackgroundWorker in batches of 100 entries,
 * collecting them in EventLogEntries and raising SequenceLoadEvent after each batch. StartLoading
 * passes a task to RunBackgroundFunction, which installs it as the worker's DoWork handler. The
 * task runs LoadFile, which calls LoadNext100 repeatedly, with Loading carrying end of file back
 * to LoadFile's loop. When the worker finishes, ProcessingComplete clears IsProcessing and runs
 * the post-work action, which records a diagnostic only if the task set its result to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceLogFile
    {
        public event EventHandler<SequenceLoadEventArgs> SequenceLoadEvent;
        private readonly List<EventLoggerEntry> _eventLoggerEntries;

        #region Async Methods

        private BackgroundWorker BackgroundWorker { get; set; }

        private DoWorkEventHandler DoWorkEventHandler { get; set; }

        private PostWorkEventDelegate PostWorkEvent { get; set; }


        public SequenceLogFile(string path)
        {
            IsProcessing = false;
            Filepath = path;
            _eventLoggerEntries = new List<EventLoggerEntry>();
            BackgroundWorker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
            BackgroundWorker.RunWorkerCompleted += ProcessingComplete;
        }

        public bool IsProcessing { get; private set; }

        public void StartLoading()
        {
            // A call made while a load is running is ignored, not queued.
            if (IsProcessing) return;
            PostWorkEventDelegate postWorkAction = delegate(object result) {
                if (!(result is bool) || !(bool)result) return false;
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(9999), "Sequence File Loaded Succesfully");
                return true; };

            RunBackgroundFunction(delegate(object sender, DoWorkEventArgs e)
            {
                try
                {
                    LoadFile();
                    // Result stays unset when LoadFile throws, so the post-work action sees no
                    // true and skips the success diagnostic.
                    e.Result = true;
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9999), "Error Loading Sequence File", ex);
                }
            },postWorkAction);
        }

        private void RunBackgroundFunction(DoWorkEventHandler task, PostWorkEventDelegate postWorkAction = null, object param = null)
        {
            // Set before the worker starts so that a second StartLoading is rejected.
            // ProcessingComplete clears it.
            IsProcessing = true;

            PostWorkEvent = postWorkAction;

            BackgroundWorker.DoWork -= DoWorkEventHandler;
            DoWorkEventHandler = task;
            // The previous run's handler is removed before the new one is added, so only the
            // current task runs.
            BackgroundWorker.DoWork += DoWorkEventHandler;
            // start async
            if (param == null)
            {
                BackgroundWorker.RunWorkerAsync();
            }
            else
            {
                BackgroundWorker.RunWorkerAsync(param);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured when RunWorkerAsync
        /// was called. The post-work action is cleared after one use, and its returned bool is
        /// discarded.
        /// </summary>
        private void ProcessingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            IsProcessing = false;
            BackgroundProcessing.DisplayState = BackgroundProcessStates.Hide;

            if (PostWorkEvent != null)
            {
                PostWorkEvent.Invoke(e.Result);
                PostWorkEvent = null;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list that LoadFile fills on the worker thread, not a snapshot.
        /// </summary>
        public List<EventLoggerEntry> EventLogEntries
        {
            get { return _eventLoggerEntries; }
        }

        public string Filepath { get;  }

        public bool Loading { get; private set; }

        #endregion

        #region Private Methods

        private List<EventLoggerEntry> LoadNext100(StreamReader sr)
        {
            var eventloggerEntry = new List<EventLoggerEntry>();
            // The count and Loading are tested before ReadLine, so a full batch stops without
            // consuming the next line, and the following batch reads it. line stays null if
            // Loading is already false.
            String line = null;
            // Read up to 100 log entries
            while ((eventloggerEntry.Count < 100) && Loading && ((line = sr.ReadLine()) != null))
            {
                try
                {
                    var parts = line.Split('\t');
                    int length = parts.Length;
                    DateTime dateTgime;
                    EventCatagory eventCatagory;
                    // Lines with fewer than four fields, or with an unreadable timestamp or
                    // category, are skipped without an entry. Fields 2 and 3 become the entry's
                    // first two arguments.
                    if ((length >= 4) && DateTime.TryParse(parts[0], out dateTgime) &&
                        Enum.TryParse(parts[1], out eventCatagory))
                    {
                        Dictionary<string, object> parameters = null;

                        if (length > 4)
                        {
                            parameters = new Dictionary<string, object>();
                            for (int i = 4; i < length; i++)
                            {
                                // Extra fields are "key: value" pairs kept as strings. "Speed: 10"
                                // gives Speed = 10, while "a: b: c" splits into three parts and is
                                // dropped. A repeated key keeps its last value.
                                var keyvalue = parts[i].Split(new[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
                                if ((keyvalue.Length == 2) && (!String.IsNullOrEmpty(keyvalue[0])))
                                {
                                    parameters[keyvalue[0]] = keyvalue[1];
                                }
                            }
                        }

                        eventloggerEntry.Add(new EventLoggerEntry(parts[2], parts[3], eventCatagory, null,
                            parameters, dateTgime));
                    }
                }
                catch (Exception)
                {
                    eventloggerEntry.Add(new EventLoggerEntry("File", "Failed to load sequence log", EventCatagory.Error,
                            null, new Dictionary<string, object> {{"Filename", Filepath}}, DateTime.Now));
                    // Keeps the batch loop and LoadFile going, so one bad line does not end the
                    // load.
                    Loading = true;
                }
            }

            // When a batch ends on the 100-entry limit, line is non-null and Loading stays true,
            // so LoadFile asks for another batch. End of file clears Loading. A file of exactly
            // 100 entries therefore gives a full batch with Completed false, then an empty batch
            // with Completed true.
            Loading = (line != null);
            SequenceLoadEvent?.Invoke(this, new SequenceLoadEventArgs(Filepath, !Loading, eventloggerEntry));
            return eventloggerEntry;
        }

        private void LoadFile()
        {
            try
            {
                Loading = true;
                _eventLoggerEntries.Clear();
                using (var sr = File.OpenText(Filepath))
                {
                    while (Loading)
                    {
                        _eventLoggerEntries.AddRange(LoadNext100(sr));
                    }
                }
            }
            catch (Exception)
            {
                // On failure the list is replaced by a single error entry, and a completed event
                // carries a copy of it. The rethrow reaches the worker task, which logs it and
                // leaves the result unset.
                _eventLoggerEntries.Clear();
                _eventLoggerEntries.Add(new EventLoggerEntry("File", "Failed to load sequence log", EventCatagory.Error, null, new Dictionary<string, object> {{ "Filename", Filepath }}, DateTime.Now));
                Loading = false;
                SequenceLoadEvent?.Invoke(this, new SequenceLoadEventArgs(Filepath, true, new List<EventLoggerEntry>(_eventLoggerEntries)));
                throw;
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion

        #region Event Args Class

        /// <summary>
        /// NewEntries holds only one batch's entries, not everything loaded so far.
        /// </summary>
        public class SequenceLoadEventArgs : EventArgs
        {
            public SequenceLoadEventArgs(string filename, bool completed, List<EventLoggerEntry> newEntries)
            {
                Filename = filename;
                Completed = completed;
                NewEntries = newEntries;
            }

            public string Filename { get; }
            public bool Completed { get; }
            public List<EventLoggerEntry> NewEntries { get; }
        }
        #endregion

        #region Delegates
        private delegate bool PostWorkEventDelegate(object result);
        #endregion
    }
}
