/*
 * Keeps a keyed set of sequence log views and exposes them as a bound collection with a selected
 * item. Live views follow running sequences; file views are loaded from disk. EventLogManager
 * state events add live views when a sequence starts and disconnect them when it stops, with the
 * work queued through a dispatcher. The dictionary is the source of truth: each add or remove
 * rebuilds the observable collection from it and resets the selection to the first entry. File
 * views are keyed by a trimmed file name and live views by sequence ID, so both kinds share one
 * key space.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceLogManagerViewModel : ObservableObject, ISequenceLogManager
    {
        #region Fields

        /// <summary>
        /// Keys are either sequence IDs, for live display views, or file names cut to at most 50
        /// characters plus "...", for file views.
        /// </summary>
        private readonly Dictionary<string, ISequenceLog> _sequenceLogs = new Dictionary<string, ISequenceLog>();
        private ObservableCollection<ISequenceLog> _sequenceLogsViewModels;
        private bool _showSequenceViews = false;
        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();
        private ISequenceLog _selectedItem;
        /// <summary>
        /// The last log file chosen. It seeds both the dialog's folder and its preset file name.
        /// </summary>
        private string _sequenceLogFile = null;

        #endregion

        #region Constructor

        public SequenceLogManagerViewModel()
        {
            // Subscribes to a static event, so this instance keeps receiving logger state changes
            // from the point of construction.
            EventLogManager.LoggerStateChanged += EventLogManagerOnLoggerStateChanged;
        }

        #endregion

        #region Event Handlers

        private void EventLogManagerOnLoggerStateChanged(object sender, EventLogManager.LoggerStateEventArgs loggerStateEventArgs)
        {
            if (loggerStateEventArgs == null) return;
            if (loggerStateEventArgs.SequenceState == true) // sequence Started
            {
                // The add is queued through the dispatcher rather than run inside the event call.
                _dispatcher.BeginInvoke(new Action(() => { AddSequence(loggerStateEventArgs.SequenceID); }));
            }
            if (loggerStateEventArgs.SequenceState == false)
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    // Checked when the queued action runs, so a sequence with no open view is
                    // ignored.
                    if (IsLoggerViewModelOpen(loggerStateEventArgs.SequenceID))
                    {
                        DisconnectSequence(loggerStateEventArgs.SequenceID);
                    }
                }));
            }
        }

        #endregion

        #region Properties

        public bool ShowSequenceViews
        {
            get { return _showSequenceViews; }
            set
            {
                _showSequenceViews = value;
                RaisePropertyChanged(() => ShowSequenceViews);
            }
        }

        public ObservableCollection<ISequenceLog> SequenceLogsViewModels
        {
            get { return _sequenceLogsViewModels; }
            set 
            {
                _sequenceLogsViewModels = value;
                RaisePropertyChanged(() => SequenceLogsViewModels);
            }
        }

        public ISequenceLog SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        #endregion

        #region Command

        private ICommand _getLoadFileEventCommand;
        public ICommand ClickLoadFileEventCommand { get { return _getLoadFileEventCommand ?? (_getLoadFileEventCommand = new RelayCommand(LoadSequence)); } }

        #endregion

        #region Methods

        /// <summary>
        /// Returns quietly when the dialog is cancelled, fails, or names a missing file. Otherwise
        /// it shows the log views and loads the file.
        /// </summary>
        public void LoadSequence()
        {
            var strFile = GetSequenceLogName();
            if (string.IsNullOrEmpty(strFile)) return;
            if (!File.Exists(strFile)) return;
            if (ShowSequenceViews == false) { ShowSequenceViews = true;}
            LoadSequence(strFile);
        }

        /// <summary>
        /// Starts in Documents\Company\ApplicationName, or in the folder of the last chosen log. It
        /// creates the folder if needed, and any failure there shows a message and returns null. A
        /// confirmed choice is stored in _sequenceLogFile and returned; a cancel returns null.
        /// </summary>
        private string GetSequenceLogName()
        {
            string strFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            try
            {
                if (!string.IsNullOrEmpty(_sequenceLogFile))
                {
                    // If deriving the folder from the stored path throws, the catch falls back to
                    // the default folder.
                    strFile = Path.GetDirectoryName(_sequenceLogFile);
                }
            }
            catch (Exception)
            {
                strFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            }

            if (!Directory.Exists(strFile))
            {
                try
                {
                    Directory.CreateDirectory(strFile);
                }
                catch (FileNotFoundException )
                {
                    MessageBox.Show("Unable to create directory \"" + strFile + "\" - Access is restricted", "Open Sequence Log Error");
                    return null;
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Unable to create directory \"" + strFile + "\" - " + exception.Message, "Open Sequence Log Error");
                    return null;
                }
                // Checked again because CreateDirectory can return without the folder existing.
                if (!Directory.Exists(strFile))
                {
                    MessageBox.Show("Unable to create directory \"" + strFile + "\"", "Open Sequence Log Error");
                    return null;
                }
            }

            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = "Open Log",
                CheckFileExists = true,
                FileName = string.IsNullOrEmpty(_sequenceLogFile) ? "Sequence" : _sequenceLogFile,
                DefaultExt = ".Log",
                Filter = "Kinesis Sequence Logs|*.Log",
                InitialDirectory = strFile
            };

            var bResult = dlg.ShowDialog();  

            if (bResult != true) return null;

            _sequenceLogFile = dlg.FileName;
            return _sequenceLogFile;

        }

        private void LoadSequence(string filename)
        {
            var key = Path.GetFileNameWithoutExtension(filename);
            if (string.IsNullOrEmpty(key)) return;
            // Long names are cut so the key stays short. Example: a 60-character name becomes its
            // first 50 characters plus "...", 53 characters in all. Two files that share their
            // first 50 characters get the same key.
            key = key.Length > 50 ? key.Substring(0, 50) + "..." : key;
            if (string.IsNullOrEmpty(key)) return;
            // A key already present, from either a file or a live sequence, loads nothing and
            // leaves the selection unchanged.
            if (_sequenceLogs.ContainsKey(key)) return;
            var sequenceLogFileViewModel = new SequenceLogFileViewModel(this, filename, key)
            {
                ShowFilter = true,
                ShowInfo = true,
                ShowDiagnostics = true
            };
            sequenceLogFileViewModel.Initialize(true);
            _sequenceLogs[key] = sequenceLogFileViewModel;
            // The collection is rebuilt from the dictionary. Selection goes to the first entry in
            // the dictionary's enumeration, not necessarily to the log just loaded.
            SequenceLogsViewModels = new ObservableCollection<ISequenceLog>(_sequenceLogs.Select(item => item.Value));
            SelectedItem = SequenceLogsViewModels.FirstOrDefault();
            ShowSequenceViews = true;
        }

        /// <summary>
        /// A new ID creates a live display view. An existing live view is reinitialized, its output
        /// rebuilt and closing blocked again. An existing entry that is a file view is left as it
        /// is.
        /// </summary>
        public void AddSequence(string logName)
        {
            if (_sequenceLogs.ContainsKey(logName) == false)
            {
                var sequenceLogDisplayViewModel = new SequenceLogDisplayViewModel(this, logName)
                {
                    ShowFilter = true,
                    ShowInfo = true,
                    ShowDiagnostics = true
                };
                sequenceLogDisplayViewModel.Initialize(logName, true, true);
                _sequenceLogs[logName] = sequenceLogDisplayViewModel;
                SequenceLogsViewModels = new ObservableCollection<ISequenceLog>(_sequenceLogs.Select(item => item.Value));
                SelectedItem = SequenceLogsViewModels.FirstOrDefault();
                ShowSequenceViews = true;
                return;
            }
            var existingViewmodel = _sequenceLogs[logName] as SequenceLogDisplayViewModel;
            if (existingViewmodel != null)
            {
                existingViewmodel.Initialize(logName, true, true);
                existingViewmodel.RebuildOutput();
                // Closing is blocked while the sequence is live; DisconnectSequence lifts this
                // block.
                existingViewmodel.CanClose = false;
            }
        }

        public bool IsLoggerViewModelOpen(string logName)
        {
            return _sequenceLogs.ContainsKey(logName);
        }

        /// <summary>
        /// The view stays listed after disconnect but stops following the logger and may be closed.
        /// File views under the same key are untouched.
        /// </summary>
        public void DisconnectSequence(string logName)
        {
            if (_sequenceLogs.ContainsKey(logName))
            {
                var oldViewModel = _sequenceLogs[logName] as SequenceLogDisplayViewModel;
                if (oldViewModel != null)
                {
                    oldViewModel.Uninitialize();
                    oldViewModel.CanClose = true;
                }
            }
        }

        /// <summary>
        /// Only live display views need uninitializing before removal. The log views are hidden
        /// once the collection is empty.
        /// </summary>
        public void RemoveSequence(string logName)
        {
            if (_sequenceLogs.ContainsKey(logName))
            {
                var oldViewModel = _sequenceLogs[logName] as SequenceLogDisplayViewModel;
                oldViewModel?.Uninitialize();
                _sequenceLogs.Remove(logName);
                SequenceLogsViewModels = new ObservableCollection<ISequenceLog>(_sequenceLogs.Select(item => item.Value));
                SelectedItem = SequenceLogsViewModels.FirstOrDefault();
                ShowSequenceViews = SequenceLogsViewModels.Count > 0;
            }
        }

        /// <summary>
        /// Closing a view removes it entirely, the same as RemoveSequence.
        /// </summary>
        public void CloseSequenceView(string loggerName)
        {
            RemoveSequence(loggerName);
        }

        #endregion
    }
}
