/*
 * Runs caller-supplied work on BackgroundWorker threads and reports whether any job is still
 * outstanding. RunBackgroundFunction registers each new worker with an optional callback before
 * starting it. ProcessingComplete hands the worker's result to that callback, removes the entry
 * and sets IsProcessing from the remaining count. Both methods lock the same dictionary.
 */
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class BackgroundProcessing : ObservableObject
    {
        #region delegates
        /// <summary>
        /// Receives the DoWork result after a job completes; the returned bool is not read here.
        /// </summary>
        public delegate bool PostWorkEventDelegate(object result);
        #endregion

        #region Private members
        /// <summary>
        /// Workers that have started but not yet completed, each mapped to its callback, which may
        /// be null.
        /// </summary>
        private readonly Dictionary<BackgroundWorker, PostWorkEventDelegate> _backgroundThreadPool = new Dictionary<BackgroundWorker, PostWorkEventDelegate>();

        private bool _isProcessing;
        #endregion

        /// <summary>
        /// With two jobs running, the first completion leaves one entry, so IsProcessing stays
        /// true; the second completion leaves none and sets it to false.
        /// </summary>
        private void ProcessingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (_backgroundThreadPool)
            {
                var thread = sender as BackgroundWorker;
                if (thread != null)
                {
                    // This is set on every completion, even while other workers remain in the
                    // dictionary.
                    Tools.Common.BackgroundProcessing.DisplayState = BackgroundProcessStates.Normal;
                    if (_backgroundThreadPool.ContainsKey(thread))
                    {
                        _backgroundThreadPool[thread]?.Invoke(e.Result);
                        _backgroundThreadPool.Remove(thread);
                    }
                }

                IsProcessing = _backgroundThreadPool.Count > 0;
            }
        }

        public void RunBackgroundFunction(DoWorkEventHandler task, PostWorkEventDelegate postWorkAction = null, object param = null)
        {
            lock (_backgroundThreadPool)
            {
                var threadWorker = new BackgroundWorker();
                threadWorker.RunWorkerCompleted += ProcessingComplete;
                // Default these options
                threadWorker.WorkerReportsProgress = false;
                threadWorker.WorkerSupportsCancellation = false;

                // The worker is registered before RunWorkerAsync, so the completion handler finds
                // its entry when the job ends.
                _backgroundThreadPool[threadWorker] = postWorkAction;
                IsProcessing = true;

                threadWorker.DoWork += task;

                // Start the worker thread
                if (param != null)
                {
                    threadWorker.RunWorkerAsync(param);
                }
                else
                {
                    threadWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Returns true if the instance is running a background job
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;

                RaisePropertyChanged(() => IsProcessing);
            }
        }
    }
}
