/*
 * Shows the entries of a saved sequence log file in the event log view. The file is read by
 * SequenceLogFile, which raises SequenceLoadEvent with batches of new entries. Each batch is
 * filtered, its unseen device IDs are added to the device filter, and its items are appended to
 * the accumulated display list. Changing any of the four level switches refreshes the output.
 * FilteredList rebuilds from all entries loaded so far.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceLogFileViewModel : EventLogDisplayBaseViewModel, ISequenceLog
    {
        #region Fields

        private bool _canClose;

        private ICommand _getCloseEventCommand;

        private readonly SequenceLogFile _logSource;

        private readonly ISequenceLogManager _owner;

        private readonly string _loggerName;

        private bool _showErrors;

        private bool _showWarnings;

        private bool _showInfo;

        private bool _showDiagnostics;

        #endregion Fields

        #region Constructors

        public ICommand ClickCloseEventCommand => _getCloseEventCommand ??
                                                  (_getCloseEventCommand = new RelayCommand(CloseCommand));

        [UsedImplicitly]
        public SequenceLogFileViewModel(ISequenceLogManager owner, string filePath, string logger) : base(logger)
        {
            _logSource = new SequenceLogFile(filePath);
            // Subscribed before StartLoading so no batch raised as loading begins is missed.
            _logSource.SequenceLoadEvent += LogSource_SequenceLoadEvent;
            _logSource.StartLoading();
            _loggerName = logger;
            _owner = owner;
        }

        private void LogSource_SequenceLoadEvent(object sender, SequenceLogFile.SequenceLoadEventArgs e)
        {
            var dispatcher = System.Windows.Application.Current.Dispatcher;

            // With no application dispatcher, the batch is dropped and nothing is added.
            if (dispatcher == null)
            {
                return;
            }

            List<EventLogDisplayItemViewModel> items = e.NewEntries.Where(item =>
                Filter(item) && FilterID(new EventLogItemIndex(item.EventID))).Select(EventLogDisplayItemViewModel.Factory).ToList();

            // Distinct keeps one string per device ID even when a batch holds many entries from
            // that device.
            var newIdStrings = items.Select(item => item.IDString).Distinct().ToList();//Create list of unique ID Values

            var deviceFilter = _filters[EventLogFilterTypes.Device] as EventLogDisplayFilterItemDevice;

            if (deviceFilter != null)
            {
                // Only IDs the filter does not list yet are added. For example, batch IDs A and B
                // with existing option A add just B.
                foreach (string filter in newIdStrings.Except(deviceFilter.FilterOptions))
                {
                    deviceFilter.AddFilterItem(filter);
                }
            }
            //Add new entries to complete set
            
            lock (_errorDisplayItemList)
            {
                // Appended under a lock on the list, then the full accumulated list, not just this
                // batch, is passed to SetCollection.
                _errorDisplayItemList.AddRange(items);

                SetCollection(_errorDisplayItemList);
            }
        }

        #endregion Constructors

        #region Properties

        public EventLogDisplayBaseViewModel BaseLogger => this;

        #endregion Properties

        #region Methods

        public override void Initialize(bool showID = false)
        {
            // File views can always be closed, unlike the live log view, whose Initialize sets
            // CanClose to false.
            CanClose = true;
            base.Initialize(showID);
        }
        #endregion Methods

        /// <summary>
        /// Asks the owner to close this view by logger name when closing is allowed. A null owner
        /// makes this a no-op.
        /// </summary>
        private void CloseCommand()
        {
            if (CanClose)
            {
                _owner?.CloseSequenceView(_loggerName);
            }
        }

        #region Properties

        public bool CanClose
        {
            get { return _canClose; }
            set
            {
                _canClose = value;
                RaisePropertyChanged(()=>CanClose);
            }
        }

        protected override IEnumerable<EventLoggerEntry> FilteredList()
        {
            // Applies to every entry loaded so far the same level and ID filters used for incoming
            // batches.
            return _logSource.EventLogEntries.Where(x => Filter(x) && FilterID(new EventLogItemIndex(x.EventID))).ToList();
                //To minimize time spent enumerating, create a simple copy for filtering

        }

        /// <summary>
        /// Each of the four level flags is kept in a field of this class. Every set, even to the
        /// same value, calls RefreshOutputWindow.
        /// </summary>
        public override bool ShowErrors
        {
            get { return _showErrors; }
            set
            {
                _showErrors = value;
                RaisePropertyChanged(() => ShowErrors);

                RefreshOutputWindow();
            }
        }

        public override bool ShowWarnings
        {
            get { return _showWarnings; }
            set
            {
                _showWarnings = value;
                RaisePropertyChanged(() => ShowWarnings);

                RefreshOutputWindow();
            }
        }

        public override bool ShowDiagnostics
        {
            get { return _showDiagnostics; }
            set
            {
                _showDiagnostics = value;
                RaisePropertyChanged(() => ShowDiagnostics);

                RefreshOutputWindow();
            }
        }

        public override bool ShowInfo
        {
            get { return _showInfo; }
            set
            {
                _showInfo = value;
                RaisePropertyChanged(() => ShowInfo);

                RefreshOutputWindow();
            }
        }

        string ISequenceLog.LoggerName => LoggerName;
        #endregion Properties

    }
}
