/*
 * Connects an EventLogger to the event log view. Initialize loads saved settings and subscribes to
 * the logger's list-change event, and Uninitialize saves settings and unsubscribes, so the two
 * must be called as a pair. Each change notification adds new IDs to the device filter, wraps
 * entries that pass the category and ID filters, updates error and warning counts, inserts them,
 * trims the lists, and opens the output window when an error or warning arrives. The Show* toggles
 * write straight into the logger's settings object, which SaveSettings persists and Filter reads.
 * Clear, copy and save commands act either on the whole filtered log or on the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class EventLogDisplayViewModel : EventLogDisplayBaseViewModel
    {
        /// <summary>
        /// While true, incoming change notifications are discarded; the view is refreshed when the
        /// flag changes.
        /// </summary>
        private bool _pauseDisplay;

        private double _initialHeight;
        private bool _showOutputWindow;

        private ICommand _getClearErrorsRelayCommand;
        private ICommand _getSaveLogRelayCommand;
        private ICommand _getCopyToClipboardRelayCommand;

        /// <summary>
        /// Supplies the entries, the Settings object that holds the display flags and buffer
        /// limits, and the output formatting.
        /// </summary>
        protected EventLogger _eventLogger;

        /// <summary>
        /// Uses the given logger directly and starts with a 150 display height until LoadSettings
        /// replaces it.
        /// </summary>
        public EventLogDisplayViewModel(EventLogger logger)
            : base(logger?.LoggerName)
        {
            _eventLogger = logger;
            InitialHeight = 150;


        }

        /// <summary>
        /// A null or empty name selects the default logger; any other name is resolved through
        /// EventLogManager.
        /// </summary>
        public EventLogDisplayViewModel(string logger = null)
            : base(logger)
        {
            _eventLogger = string.IsNullOrEmpty(logger) ? EventLogManager.DefaultLogger : EventLogManager.EventLogger(logger);
        }


        public ICommand ClickClearErrorsCommand
        {
            get { return _getClearErrorsRelayCommand ?? (_getClearErrorsRelayCommand = new RelayCommand(ClearErrors)); }
        }

        /// <summary>
        /// The command parameter is passed to CopyToClipboard as a string, where "1" selects the
        /// whole filtered log.
        /// </summary>
        public ICommand ClickCopyToClipboardCommand
        {
            get
            {
                return _getCopyToClipboardRelayCommand ?? (_getCopyToClipboardRelayCommand = new RelayCommand<string>(CopyToClipboard));
            }
        }

        public ICommand ClickSaveLogCommand
        {
            get { return _getSaveLogRelayCommand ?? (_getSaveLogRelayCommand = new RelayCommand<string>(SaveLog)); }
        }

        /// <summary>
        /// The steps run in this order. Loaded settings may set ShowOutputWindow, and an explicit
        /// showWindow then overrides them. The handler is subscribed last, so notifications arrive
        /// only after settings are applied.
        /// </summary>
        public void Initialize(bool showID = false, bool? showWindow = null)
        {
            base.Initialize(showID);

            _eventLogger.Settings.ClearOnDisplay = false;
            LoggerName = _eventLogger.LoggerName;
            LoadSettings();
            if (showWindow != null)
                ShowOutputWindow = showWindow.Value;

            // Each call adds another handler, so calling Initialize again without Uninitialize
            // gives duplicate processing of each change.
            _eventLogger.EventListChanged += ErrorLoggerEventListChanged;
        }

        public void Uninitialize()
        {
            SaveSettings();
            // Unsubscribing stops the logger from calling back into this view model and from
            // holding a reference to it through the handler.
            _eventLogger.EventListChanged -= ErrorLoggerEventListChanged;
        }

        private void ErrorLoggerEventListChanged(object sender, EventListChangeEventArgs e)
        {
            // exit straight away if no dispatcher - stops occational null object exception during testing
            if (Application.Current.Dispatcher == null)
                return;

            if (_pauseDisplay)
                return;

			bool newErrorMessage = false;

            // With no change details or no display list there is nothing to merge into, so the
            // whole view is rebuilt instead.
            if ((e == null) || (_errorDisplayItemList == null))
            {
                RefreshOutputWindow();
                return;
            }

            EventLogDisplayFilterItemDevice deviceIDs = _filters[EventLogFilterTypes.Device] as EventLogDisplayFilterItemDevice;
            if (deviceIDs != null)
            {
                // Every new non-empty ID that does not start with '$' is offered to the device
                // filter, even for entries the filters then hide. For example, IDs "83-1", "83-1"
                // and "$sys" add only "83-1".
                IEnumerable<string> ids = from item in e.EventList
                                          select item.EventID;
                IEnumerable<string> distinctIDs = ids.Distinct();
                IEnumerable<string> validIDs = from s in distinctIDs where !string.IsNullOrEmpty(s) && s[0] != '$' select s;
                List<string> allIDs = validIDs.ToList();

                allIDs.ForEach(s => deviceIDs.AddFilterItem(s));

            }
            // numErrors counts displayed errors and warnings together; nonErrors counts every
            // other displayed entry.
            int numErrors = 0;
            int nonErrors = 0;



            List<EventLogDisplayItemViewModel> lstNewItems = new List<EventLogDisplayItemViewModel>();
            foreach (EventLoggerEntry item in e.EventList)
            {
                // An entry must pass both the category switch in Filter and the ID filter before
                // it is wrapped or counted.
                if (Filter(item) && FilterID(new EventLogItemIndex(item.EventID)))
                {
                    EventLogDisplayItemViewModel eventLogItemView = EventLogDisplayItemViewModel.Factory(item);
                    lstNewItems.Add(eventLogItemView);


                    switch (eventLogItemView.EventLogType)
                    {
                        case EventCatagory.Error:
                            TotalErrorCount++;
                            _displayedErrorCount++;
                            numErrors++;

                            newErrorMessage = true;
                            break;
                        case EventCatagory.Warning:
                            TotalWarningCount++;
                            numErrors++;
                            _displayedWarningCount++;
                            newErrorMessage = true;
                            break;
                        default:
                            nonErrors++;
                            break;
                    }
                }
            }


            // Items are inserted only after the whole batch has been filtered and counted.
            foreach (EventLogDisplayItemViewModel item in lstNewItems)
            {
                PutItemIntoList(item);
            }


            // A limit is passed only for a list that received items in this batch; otherwise 0 is
            // passed. For example, a batch of two errors and one info message passes both buffer
            // limits, while a batch of info messages alone passes (0, LogBufferLimit).
            TrimLists(numErrors > 0 ? _eventLogger.Settings.ErrorBufferLimit : 0, nonErrors > 0 ? _eventLogger.Settings.LogBufferLimit : 0);


            // Any new error or warning forces the output window open, but nothing in this handler
            // closes it.
            if (newErrorMessage && !ShowOutputWindow)
                ShowOutputWindow = true;
        }

        /// <summary>
        /// Critical and TimeLog entries, and any unlisted category, fall through to false and are
        /// never displayed here.
        /// </summary>
        protected override bool Filter(EventLoggerEntry logItem)
        {
            switch (logItem.Type)
            {
                case EventCatagory.Error:
                    return _eventLogger.Settings.LogErrors;
                case EventCatagory.Warning:
                    return _eventLogger.Settings.LogWarnings;
                case EventCatagory.Diagnostics:
                    return _eventLogger.Settings.LogDiagnostics;
                case EventCatagory.Header:
                    return _eventLogger.Settings.LogHeader;
                case EventCatagory.Information:
                    return _eventLogger.Settings.LogInfo;
            }
            return false;

        }
        /// <summary>
        /// The result is a snapshot list, so later log changes do not affect a copy or save already
        /// in progress.
        /// </summary>
        protected override IEnumerable<EventLoggerEntry> FilteredList()
        {
            return _eventLogger.EventList.Where(x => Filter(x) && FilterID(new EventLogItemIndex(x.EventID))).ToList();
        }

        /// <summary>
        /// Each Show* setter triggers its own refresh, so applying settings refreshes the view four
        /// times. A stored height below 50 is replaced by 150, so 30 becomes 150 and 200 stays 200.
        /// </summary>
        public virtual void UpdateSettings(EventLogSettings settings)
        {
            ShowInfo = settings.LogInfo;
            ShowDiagnostics = settings.LogDiagnostics;
            ShowWarnings = settings.LogWarnings;
            ShowErrors = settings.LogErrors;

            ShowOutputWindow = settings.ShowOutputWindow;
            InitialHeight = settings.OutputHeight < 50 ? 150 : settings.OutputHeight;
        }



       

        public virtual void LoadSettings()
        {
            // An ExtendedEventLogSettings instance is the default when no stored setting exists.
            EventLogSettings settings = CommonUserSettings.ReadUserSetting(CommonSettingsNames.EventLogSettings, new ExtendedEventLogSettings());
            if (settings != null)
                UpdateSettings(settings);
        }

        public virtual void SaveSettings()
        {
            // Persists the logger's live Settings object, which holds the flags set by the Show*
            // setters and the height from SetCurrentHeight.
            CommonUserSettings.WriteUserSetting(CommonSettingsNames.EventLogSettings, _eventLogger.Settings);
        }

        #region View properties

        /// <summary>
        /// These toggles keep no field of their own: they read and write the logger's settings, and
        /// then rebuild the view.
        /// </summary>
        public override bool ShowErrors
        {
            get { return _eventLogger.Settings.LogErrors; }
            set
            {
                _eventLogger.Settings.LogErrors = value;
                RaisePropertyChanged(() => ShowErrors);
                RefreshOutputWindow();
            }
        }

        public override bool ShowWarnings
        {
            get { return _eventLogger.Settings.LogWarnings; }
            set
            {
                _eventLogger.Settings.LogWarnings = value;
                RaisePropertyChanged(() => ShowWarnings);
                RefreshOutputWindow();
            }
        }

        public override bool ShowDiagnostics
        {
            get { return _eventLogger.Settings.LogDiagnostics; }
            set
            {
                _eventLogger.Settings.LogDiagnostics = value;
                RaisePropertyChanged(() => ShowDiagnostics);
                RefreshOutputWindow();
            }
        }

        public override bool ShowInfo
        {
            get { return _eventLogger.Settings.LogInfo; }
            set
            {
                _eventLogger.Settings.LogInfo = value;
                RaisePropertyChanged(() => ShowInfo);
                RefreshOutputWindow();
            }
        }

        #endregion

        public bool PauseDisplay
        {
            get { return _pauseDisplay; }
            set
            {
                // The change is compared before assignment, so setting the same value twice does
                // not trigger a second refresh.
                bool update = (_pauseDisplay != value);
                _pauseDisplay = value;
                RaisePropertyChanged(() => PauseDisplay);
                if (update)
                    RefreshOutputWindow();
            }
        }

        public bool ShowOutputWindow
        {
            get { return _showOutputWindow; }
            set
            {
                if (_showOutputWindow != value)
                {
                    _showOutputWindow = value;
                    RaisePropertyChanged(() => ShowOutputWindow);
                }
            }
        }

        public double InitialHeight
        {
            get { return _initialHeight; }
            set
            {
                _initialHeight = value;
                RaisePropertyChanged(() => InitialHeight);
            }
        }

        /// <summary>
        /// Only records the height for SaveSettings; it does not change InitialHeight.
        /// </summary>
        public void SetCurrentHeight(double height)
        {
            _eventLogger.Settings.OutputHeight = height;
        }

        public void ClearErrors()
        {
            // The logger and all four counters are reset under the shared lock; the refresh runs
            // after the lock is released.
            lock (_lockObject)
            {
                _eventLogger.ClearEventLog();
                TotalErrorCount = 0;
                _displayedErrorCount = 0;
                TotalWarningCount = 0;
                _displayedWarningCount = 0;
            }

            RefreshOutputWindow();
        }

        private void CopyToClipboard(string parameters)
        {
            // Parameter "1" takes every entry in the logger that passes the current filters; any
            // other value takes only the rows selected in the view, in view order.
            List<EventLoggerEntry> list = parameters == "1"
                ? (from x in FilteredList() select x).ToList()
                : (from item in
                       EventListView.View.Cast<EventLogDisplayItemViewModel>()
                       where item.IsSelected
                       select item.EventEntry).ToList();
            if (!list.Any())
            {
                MessageBox.Show(parameters == "1" ? "No Items to copy" : "No items selected");
                return;
            }

            // The logger formats the chosen entries, and the resulting text replaces the clipboard
            // contents.
            StringBuilder selction = _eventLogger.BuildOutput(list);
            Clipboard.SetDataObject(selction.ToString());
            MessageBox.Show("Copied to clipboard");
        }

        private void SaveLog(string parameters)
        {
            // Uses the same selection rule as CopyToClipboard: "1" means the whole filtered log,
            // anything else means the selected rows.
            List<EventLoggerEntry> list = parameters == "1"
                ? (from x in FilteredList() select x).ToList()
                : (from item in
                       EventListView.View.Cast<EventLogDisplayItemViewModel>()
                       where item.IsSelected
                       select item.EventEntry).ToList();
            if (!list.Any())
            {
                MessageBox.Show(parameters == "1" ? "No Items to save" : "No items selected");
                return;
            }

            // The user's documents folder is the starting directory and is created if absent. Any
            // failure shows a message and aborts before the dialog opens.
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!System.IO.Directory.Exists(logPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(logPath);
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + logPath + "\" - Access is restricted", "Event Log Save Error");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to create directory \"" + logPath + "\" - " + ex.Message, "Event Log Save Error");
                    return;
                }
                if (!System.IO.Directory.Exists(logPath))
                {
                    MessageBox.Show("Unable to create directory \"" + logPath + "\"", "Event Log Save Error");
                    return;
                }
            }

            // The default file name includes the current date and time. The file is written only
            // if the dialog returns true, so cancelling or closing it saves nothing.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                CheckPathExists = true,
                CheckFileExists = false,
                FileName = "EventLog " + DateTime.Now.ToString("-yyyyMMdd-hhmmss") + ".Log",
                DefaultExt = ".Log",
                Filter = "Event Log|*.log",
                InitialDirectory = logPath
            };

            bool? result = saveFileDialog.ShowDialog();
            if (result != true)
                return;

            _eventLogger.SaveLog(saveFileDialog.FileName, list);
            MessageBox.Show(saveFileDialog.FileName + " Saved");
        }
    }
}
