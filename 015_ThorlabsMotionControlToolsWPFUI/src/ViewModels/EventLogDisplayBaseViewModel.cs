/*
 * Builds a display list of log entries, newest first, from the entries a subclass returns from
 * FilteredList, and pushes it into the inherited observable collection. Initialize must run before
 * FilterMode is used, because it creates the table of filter objects keyed by mode and then
 * selects Device mode, which triggers the first refresh. Each filter object gets this view model
 * as its owner and calls RebuildOutput when one of its settings changes, which rebuilds the whole
 * list. Subclasses supply FilteredList and the Show flags. They can use FilterID and Filter to
 * decide which entries are visible, and _lockObject guards every change to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public abstract class EventLogDisplayBaseViewModel : EventLogObservableCollection, IEventLogDisplayFilterOwner
    {
        /// <summary>
        /// Guards _errorDisplayItemList, the two displayed counts and the collection contents, so a
        /// rebuild and an append or trim do not interleave.
        /// </summary>
        protected object _lockObject = new object();

        protected List<EventLogDisplayItemViewModel> _errorDisplayItemList;

        protected Dictionary<EventLogFilterTypes, IEventLogDisplayFilter> _filters;

        private IEventLogDisplayFilter _eventLogDisplayFilter = new EventLogDisplayFilterItemAll();

        private bool _showFilter;

        /// <summary>
        /// Holds names for three modes only, so any mode outside these three has no display name in
        /// FilterModes.
        /// </summary>
        private Dictionary<EventLogFilterTypes, string> _filterModes = new Dictionary<EventLogFilterTypes, string>
        {
            { EventLogFilterTypes.None, "None" },
            { EventLogFilterTypes.Equals, "Equals" },
            { EventLogFilterTypes.Between, "Between" },
        };
        
        private string _loggerName;

        protected int _displayedErrorCount = 0;
        protected int _displayedWarningCount = 0;


        #region Constructor
        protected EventLogDisplayBaseViewModel(string logger = null)
        {
            _loggerName = logger;
        }
        #endregion

        #region Abstract Members
        protected abstract IEnumerable<EventLoggerEntry> FilteredList();

        public abstract bool ShowErrors { get; set; }

        public abstract bool ShowWarnings { get; set; }

        public abstract bool ShowDiagnostics { get; set; }

        public abstract bool ShowInfo { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Filters built here take this instance as owner, so their setting changes call back into
        /// RebuildOutput. Setting FilterMode refreshes the output at once, which means subclass
        /// state read by FilteredList must be ready before this method is called.
        /// </summary>
        public virtual void Initialize(bool showID = false)
        {
            _filters = new Dictionary<EventLogFilterTypes, IEventLogDisplayFilter>
            {
                { EventLogFilterTypes.None, new EventLogDisplayFilterItemAll() },
                { EventLogFilterTypes.Equals, new EventLogDisplayFilterItemEquals(this) },
                { EventLogFilterTypes.Between, new EventLogDisplayFilterItemBetween(this) },
                { EventLogFilterTypes.In, new EventLogDisplayFilterItemInList(this) },
                { EventLogFilterTypes.Contains, new EventLogDisplayFilterItemContains(this) },
                { EventLogFilterTypes.Device, new EventLogDisplayFilterItemDevice(this) }
            };

            FilterMode = EventLogFilterTypes.Device;
            
            EventLogDisplayItemViewModel.ShowID = showID;
            ShowInfo = true;
        }

        /// <summary>
        /// Asks whichever filter object is current. Before Initialize this is the field's initial
        /// All filter, which passes every index.
        /// </summary>
        protected bool FilterID(EventLogItemIndex id)
        {
            return _eventLogDisplayFilter.Filter(id);
        }

        /// <summary>
        /// Critical entries are always shown whatever the flags say, and a category not listed here
        /// is always hidden.
        /// </summary>
        protected virtual bool Filter(EventLoggerEntry logItem)
        {
            switch (logItem.Type)
            {
                case EventCatagory.Error:
                    return ShowErrors;
                case EventCatagory.Warning:
                    return ShowWarnings;
                case EventCatagory.Diagnostic:
                    return ShowDiagnostics;
                case EventCatagory.Critical:
                    return true;
                case EventCatagory.Information:
                    return ShowInfo;
                default:
                    return false;
            }
        }

        public string LoggerName
        {
            get { return _loggerName; }
            protected set { _loggerName = value; }
        }


        /// <summary>
        /// FilteredList is enumerated outside the lock. Reverse puts the last entry first. The
        /// list, the totals, the displayed counts and the collection are then swapped together
        /// under the lock, so the displayed counts restart from the fresh totals. For example, 3
        /// errors and 5 warnings set both the total and the displayed counts to 3 and 5.
        /// </summary>
        protected virtual void RefreshOutputWindow()
        {
            List<EventLogDisplayItemViewModel> displaySortedList = FilteredList()
                .Reverse()
                .Select(EventLogDisplayItemViewModel.Factory)
                .ToList();

            lock (_lockObject)
            {
                _errorDisplayItemList = displaySortedList;
                TotalErrorCount = _errorDisplayItemList.Count(item => item.EventLogType == EventCatagory.Error);
                _displayedErrorCount = TotalErrorCount;
                TotalWarningCount = _errorDisplayItemList.Count(item => item.EventLogType == EventCatagory.Warning);
                _displayedWarningCount = TotalWarningCount;

                SetCollection(_errorDisplayItemList);
            }
        }

        protected int TotalErrorCount { get; set; }

        protected int TotalWarningCount { get; set; }

        /// <summary>
        /// RefreshOutputWindow takes the same lock again, which a Monitor lock allows on the same
        /// thread. It then replaces the list and the collection with a fresh build, so the appended
        /// item stays only if FilteredList yields it.
        /// </summary>
        protected virtual void PutItemIntoList(EventLogDisplayItemViewModel item)
        {
            lock (_lockObject)
            {
                _errorDisplayItemList.Add(item);
                AppendEventLogItem(item);
                RefreshOutputWindow();
            }
        }

        /// <summary>
        /// Trims errors and warnings together down to trimErrorTo, and other entries down to
        /// trimNonErrorsTo. A limit of zero or less turns that trim off. Skip keeps the front of
        /// each filtered list and the rest is removed, in list order.
        /// </summary>
        protected virtual void TrimLists(int trimErrorTo, int trimNonErrorsTo)
        {
            lock (_lockObject)
            {
                List<EventLogDisplayItemViewModel> removeList = new List<EventLogDisplayItemViewModel>();

                if (trimErrorTo > 0)
                {
                    List<EventLogDisplayItemViewModel> list =
                        _errorDisplayItemList.Where(item => item.EventLogType == EventCatagory.Error || item.EventLogType == EventCatagory.Warning).ToList();
                    // Example: 12 errors and warnings with trimErrorTo 10 gives removeCount 2, so
                    // the last two are removed.
                    int removeCount = list.Count - trimErrorTo;

                    if (removeCount > 0)
                    {
                        removeList.AddRange(list.Skip(trimErrorTo));

                        // removeList holds only error and warning items at this point, so the
                        // items that are not errors are the removed warnings.
                        int removedErrorCount = removeList.Count(item => item.EventLogType == EventCatagory.Error);
                        int removedWarningCount = removeCount - removedErrorCount;
                        _displayedErrorCount -= removedErrorCount;
                        _displayedWarningCount -= removedWarningCount;
                    }
                }

                if (trimNonErrorsTo > 0)
                {
                    List<EventLogDisplayItemViewModel> list =
                        _errorDisplayItemList.Where(item => item.EventLogType != EventCatagory.Error && item.EventLogType != EventCatagory.Warning).ToList();
                    if (list.Count - trimNonErrorsTo > 0)
                    {
                        removeList.AddRange(list.Skip(trimNonErrorsTo));
                    }
                }

                // Each item is removed from the list and the collection at the same index, which
                // keeps both in step. Index lookup is by the item's equality, one item at a time.
                foreach (EventLogDisplayItemViewModel removeItem in removeList)
                {
                    int index = _errorDisplayItemList.IndexOf(removeItem);
                    _errorDisplayItemList.RemoveAt(index);
                    RemoveEventLogItem(index);
                }
            }
        }

        /// <summary>
        /// Called by the filter objects through their owner interface after each setting change. It
        /// always returns true.
        /// </summary>
        public bool RebuildOutput()
        {
            RefreshOutputWindow();
            return true;
        }
        #endregion


        #region ViewModel
        public bool ShowFilter
        {
            get { return _showFilter; }
            set
            {
                _showFilter = value;
                RaisePropertyChanged(() => ShowFilter);
            }
        }

        public Dictionary<EventLogFilterTypes, string> FilterModes
        {
            get { return _filterModes; }
            set
            {
                _filterModes = value;
                RaisePropertyChanged(() => FilterModes);
            }
        }

        /// <summary>
        /// The getter reports the mode of the current filter object. The setter looks the mode up
        /// in _filters, so a mode missing from the table throws KeyNotFoundException, and a call
        /// before Initialize fails because _filters is still null.
        /// </summary>
        public EventLogFilterTypes FilterMode
        {
            get { return _eventLogDisplayFilter.Mode; }
            set
            {
                FilterViewModel = _filters[value];
                RaisePropertyChanged(() => FilterMode);
                RefreshOutputWindow();
            }
        }

        /// <summary>
        /// Assigning this directly swaps the filter without refreshing the output. Only the
        /// FilterMode setter refreshes.
        /// </summary>
        public IEventLogDisplayFilter FilterViewModel
        {
            get { return _eventLogDisplayFilter; }
            set
            {
                _eventLogDisplayFilter = value;
                RaisePropertyChanged(() => FilterViewModel);
            }
        }
        #endregion ViewModel


    }
}
