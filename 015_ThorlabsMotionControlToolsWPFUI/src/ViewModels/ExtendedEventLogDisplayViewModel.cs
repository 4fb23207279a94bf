/*
 * Extends the event log view with extended settings, filtering by communications subcategory, an
 * option to keep errors and warnings above other entries, and a lock that holds the extended
 * options off. Stored or supplied settings go through UpdateSettings into the Show* setters, and
 * each setter writes to the logger settings and rebuilds the view through RefreshOutputWindow.
 * PutItemIntoList and TrimLists then edit that view in place. They keep _errorDisplayItemList
 * index-aligned with the displayed collection and keep the displayed error and warning counts in
 * step, under _lockObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class ExtendedEventLogDisplayViewModel : EventLogDisplayViewModel
    {
        private bool _keepErrorsOnTop;
        /// <summary>
        /// Starts locked, so every Show* setter stores false until FeatureLock is cleared,
        /// including the values pushed in by UpdateSettings.
        /// </summary>
        private bool _featureLock = true;

        #region Construction
        /// <summary>
        /// With extendedSettings the logger's settings are replaced by a fresh
        /// ExtendedEventLogSettings, so every flag starts at that type's defaults.
        /// </summary>
        public ExtendedEventLogDisplayViewModel(EventLogger logger, bool extendedSettings = true) : base(logger)
        {
            if (extendedSettings)
            {
                _eventLogger.Settings = new ExtendedEventLogSettings { ClearOnDisplay = false };
            }
        }

        public override void UpdateSettings(EventLogSettings settings)
        {
            base.UpdateSettings(settings);
            // Only extended settings carry these flags. Each assignment goes through a setter that
            // applies FeatureLock and refreshes the output, so loading one object rebuilds the
            // view several times.
            if (settings is ExtendedEventLogSettings ES)
            {
                ShowExtDiagnostics = ES.LogDiagnosticsExt;
                ShowCommsRx = ES.LogCommsRx;
                ShowCommsTx = ES.LogCommsTx;
                ShowCommsStatusRx = ES.LogCommsStatusRx;
                ShowCommsStatusTx = ES.LogCommsStatusTx;
                KeepErrorsOnTop = ES.KeepErrorsOnTop;
            }
        }


        public override void LoadSettings()
        {
            // A fresh ExtendedEventLogSettings is passed as the fallback value when nothing is
            // stored.
            var settings = CommonUserSettings.ReadUserSetting(CommonSettingsNames.EventLogSettings, new ExtendedEventLogSettings());
            if (settings != null)
            {
                UpdateSettings(settings);
            }
        }

        public override void SaveSettings()
        {
            // Extended settings are written under the same settings name as the base class uses,
            // so LoadSettings reads back whichever type was saved.
            if (!(_eventLogger.Settings is ExtendedEventLogSettings ES))
            {
                base.SaveSettings();
                return;
            }
            CommonUserSettings.WriteUserSetting(CommonSettingsNames.EventLogSettings, ES);
        }

        /// <summary>
        /// Same as the other constructor, but passes a logger name, possibly null, to the base
        /// class.
        /// </summary>
        public ExtendedEventLogDisplayViewModel(string logger = null, bool extendedSettings = true) : base(logger)
        {
            if (extendedSettings)
            {
                _eventLogger.Settings = new ExtendedEventLogSettings { ClearOnDisplay = false };
            }
        }
        #endregion Construction





        #region supplementary filter item
        /// <summary>
        /// Maps each entry category to its settings flag, and any category not listed returns
        /// false.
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
                case EventCatagory.Info:
                    return _eventLogger.Settings.LogInfo;
                case EventCatagory.Header:
                    return _eventLogger.Settings.LogHeader;
                case EventCatagory.ExtendedDiagnostics:
                    // If the entry or the settings are not the extended types, the single
                    // LogDiagnosticsExt flag decides. Otherwise the subcategory flag decides, and
                    // LogDiagnosticsExt is not consulted.
                    if(!(logItem is ExtendedEventLogEntry EL2) || !(_eventLogger.Settings is ExtendedEventLogSettings ES))
                        return _eventLogger.Settings.LogDiagnosticsExt;
                    switch (EL2.ExtendedType)
                    {
                        case ExtendedLoggingCatagory.CommsLog:
                            return ES.LogComms;
                        case ExtendedLoggingCatagory.CommsRx:
                            return ES.LogCommsRx;
                        case ExtendedLoggingCatagory.CommsStatusRx:
                            return ES.LogCommsStatusRx;
                        case ExtendedLoggingCatagory.CommsTx:
                            return ES.LogCommsTx;
                        case ExtendedLoggingCatagory.CommsStatusxTx:
                            return ES.LogCommsStatusTx;
                    }
                    // Extended subcategories not listed fall through to return false.
                    break;
                default:
                    break;
            }
            return false;
        }
        #endregion


        #region KeepErrorsOnTop
        public bool FeatureLock
        {
            get
            {
                return _featureLock;
            }

            // Setting the lock to true forces all six extended options to false. Clearing it
            // leaves them as they are, so they must be switched on again.
            set
            {
                _featureLock = value;
                RaisePropertyChanged(() => FeatureLock);
                ShowCommsRx = ShowCommsRx && !FeatureLock;
                ShowCommsTx = ShowCommsTx && !FeatureLock;
                ShowCommsStatusRx = ShowCommsStatusRx && !FeatureLock;
                ShowCommsStatusTx = ShowCommsStatusTx && !FeatureLock;
                ShowTiming = ShowTiming && !FeatureLock;
                ShowExtDiagnostics = ShowExtDiagnostics && !FeatureLock;
            }
        }  

        /// <summary>
        /// Changing this rebuilds the whole view, because the existing order was built for the
        /// previous setting.
        /// </summary>
        public bool KeepErrorsOnTop
        {
            get
            {
                return _keepErrorsOnTop;
            }

            set
            {
                _keepErrorsOnTop = value;
                RaisePropertyChanged(() => KeepErrorsOnTop);
                RefreshOutputWindow();
            }
        }  


        /// <summary>
        /// Puts the renewed list items either to the first place or after errors dependend on the property given by user.
        /// </summary>
        /// <param name="item">Item to place.</param>
        protected override void PutItemIntoList(EventLogDisplayItemViewModel item)
        {
            lock (_lockObject)
            {
                // Errors and warnings always go to the top, as does everything when the option is
                // off.
                if (!_keepErrorsOnTop || (item.EventLogType == EventCatagory.Warning) || (item.EventLogType == EventCatagory.Error))
                {
                    _errorDisplayItemList.Insert(0, item);
                    InsertEventLogItem(0, item); // Items "paste in" at top pos.
                }
                else
                {
                    // The insert point is just below the visible errors and warnings. For example,
                    // with 3 errors and 2 warnings displayed and both kinds shown, an info entry
                    // goes in at index 5.
                    var loc = 0;
                    if (ShowErrors)
                    {
                        loc += _displayedErrorCount;
                    }
                    if (ShowWarnings)
                    {
                        loc += _displayedWarningCount;
                    }
                    _errorDisplayItemList.Insert(loc, item);
                    InsertEventLogItem(loc, item); // Items "paste in" after error(s)/warning(s).
                }
            }
        }


        /// <summary>
        /// A limit of zero or less skips that kind of trimming.
        /// </summary>
        protected override void TrimLists(int trimErrorTo, int trimNonErrorsTo)
        {
            lock (_lockObject)
            {
                List<EventLogDisplayItemViewModel> itemsToRemove = new List<EventLogDisplayItemViewModel>();
                if (trimErrorTo > 0)
                {
                    var errs = _errorDisplayItemList.Where(item => (item.EventLogType == EventCatagory.Error) || (item.EventLogType == EventCatagory.Warning)).ToList();
                    // The displayed counts are lowered by the number of errors and warnings
                    // actually removed. For example, with 12 of them and a limit of 10, 2 are
                    // removed; if 1 of those is an error, each count drops by 1.
                    var remFromTail = errs.Count - trimErrorTo;
                    if (remFromTail > 0)
                    {
                        itemsToRemove.AddRange(errs.Skip(trimErrorTo));
                        var remErr = itemsToRemove.Count(item => (item.EventLogType == EventCatagory.Error));
                        var remWar = remFromTail - remErr;
                        _displayedErrorCount -= remErr;
                        _displayedWarningCount -= remWar;
                    }
                }
                if (trimNonErrorsTo > 0)
                {
                    var nonErrs = _errorDisplayItemList.Where(item => (item.EventLogType != EventCatagory.Error) && ((item.EventLogType != EventCatagory.Warning)));
                    itemsToRemove.AddRange(nonErrs.Skip(trimNonErrorsTo));
                }


                // Each index is looked up just before removal, so the two lists stay aligned as
                // earlier removals shift positions.
                foreach (var item in itemsToRemove)
                {
                    var index = _errorDisplayItemList.IndexOf(item);
                    _errorDisplayItemList.RemoveAt(index);
                    RemoveEventLogItem(index);
                }
            }
        }

        protected override void RefreshOutputWindow()
        {
            List<EventLogDisplayItemViewModel> tmpList;
            if (KeepErrorsOnTop)
            {
                // This reverses FilteredList's order. OrderByDescending on the flag puts errors
                // and warnings first, and because the sort is stable each group keeps the reversed
                // order. This branch applies no buffer limit.
                tmpList = FilteredList().Reverse().OrderByDescending(item => ((item.Type == EventCatagory.Error) || (item.Type == EventCatagory.Warning))).Select<EventLoggerEntry, EventLogDisplayItemViewModel>(EventLogDisplayItemViewModel.Factory).ToList();
            }
            else
            {
                tmpList = FilteredList().Reverse().Select<EventLoggerEntry, EventLogDisplayItemViewModel>(EventLogDisplayItemViewModel.Factory).ToList();
                if (tmpList.Count() > _eventLogger.Settings.LogBufferLimit)
                {
                    lock (_lockObject)
                    {
                        List<EventLogDisplayItemViewModel> itemsToRemove = new List<EventLogDisplayItemViewModel>();
                        // Only non-error, non-warning entries past the first LogBufferLimit of
                        // them are dropped, and all errors and warnings stay. For example, with a
                        // limit of 100 and 150 entries of which 10 are errors, 40 of the other 140
                        // are removed.
                        itemsToRemove.AddRange(tmpList.Where(item => ((item.EventLogType != EventCatagory.Error) && (item.EventLogType != EventCatagory.Warning))).Skip(_eventLogger.Settings.LogBufferLimit));
                        foreach (var item in itemsToRemove)
                        {
                            var index = tmpList.IndexOf(item);
                            tmpList.RemoveAt(index);
                        }
                    }
                }
            }

            lock (_lockObject)
            {
                _errorDisplayItemList = tmpList;
                // After a rebuild, every counted error and warning is displayed, so the displayed
                // counts reset to the totals.
                TotalErrorCount = _errorDisplayItemList.Count(item => (item.EventLogType == EventCatagory.Error));
                _displayedErrorCount = TotalErrorCount;
                TotalWarningCount = _errorDisplayItemList.Count(item => (item.EventLogType == EventCatagory.Warning));
                _displayedWarningCount = TotalWarningCount;
                SetCollection(_errorDisplayItemList);
            }
        }
        #endregion KeepErrorsOnTop

        #region public IViewModel interface methods


        public bool ShowTiming
        {
            get
            {
                return _eventLogger.Settings.LogTiming;
            }

            set
            {
                // The stored value is false while FeatureLock is set, whatever was requested.
                _eventLogger.Settings.LogTiming = !FeatureLock && value;
                RaisePropertyChanged(() => ShowTiming);
                RefreshOutputWindow();
            }
        }

        public bool ShowExtDiagnostics
        {
            get
            {
                return _eventLogger.Settings.LogDiagnosticsExt;
            }

            set
            {
                _eventLogger.Settings.LogDiagnosticsExt = !FeatureLock && value;
                RaisePropertyChanged(() => ShowExtDiagnostics);
                RefreshOutputWindow();
            }
        }

        public bool ShowCommsRx
        {
            get
            {
                // Without extended settings the comms options read false and their setters change
                // nothing, but they still notify and refresh.
                if (_eventLogger.Settings is ExtendedEventLogSettings eventLogSettings)
                    return eventLogSettings.LogCommsRx;
                return false;
            }

            set
            {
                var eventLogSettings = (_eventLogger.Settings as ExtendedEventLogSettings);
                if (eventLogSettings != null)
                {
                    eventLogSettings.LogCommsRx = !FeatureLock && value;
                    // LogComms is recomputed from the settings' own CommsLogging after each
                    // change, and Filter uses it for CommsLog entries.
                    eventLogSettings.LogComms = eventLogSettings.CommsLogging;
                }
                RaisePropertyChanged(() => ShowCommsRx);
                RefreshOutputWindow();
            }
        }

        public bool ShowCommsStatusRx
        {
            get
            {
                if (_eventLogger.Settings is ExtendedEventLogSettings eventLogSettings)
                    return eventLogSettings.LogCommsStatusRx;
                return false;
            }

            set
            {
                var eventLogSettings = (_eventLogger.Settings as ExtendedEventLogSettings);
                if (eventLogSettings != null)
                {
                    eventLogSettings.LogCommsStatusRx = !FeatureLock && value;
                    eventLogSettings.LogComms = eventLogSettings.CommsLogging;
                }
                RaisePropertyChanged(() => ShowCommsStatusRx);
                RefreshOutputWindow();
            }
        }

        public bool ShowCommsTx
        {
            get
            {
                if (_eventLogger.Settings is ExtendedEventLogSettings eventLogSettings)
                    return eventLogSettings.LogCommsTx;
                return false;
            }

            set
            {
                var eventLogSettings = (_eventLogger.Settings as ExtendedEventLogSettings);
                if (eventLogSettings != null)
                {
                    eventLogSettings.LogCommsTx = !FeatureLock && value;
                    eventLogSettings.LogComms = eventLogSettings.CommsLogging;
                }
                RaisePropertyChanged(() => ShowCommsTx);
                RefreshOutputWindow();
            }
        }

        public bool ShowCommsStatusTx
        {
            get
            {
                if (_eventLogger.Settings is ExtendedEventLogSettings eventLogSettings)
                    return eventLogSettings.LogCommsStatusTx;
                return false;
            }

            set
            {
                var eventLogSettings = (_eventLogger.Settings as ExtendedEventLogSettings);
                if (eventLogSettings != null)
                {
                    eventLogSettings.LogCommsStatusTx = !FeatureLock && value;
                    eventLogSettings.LogComms = eventLogSettings.CommsLogging;
                }
                RaisePropertyChanged(() => ShowCommsStatusTx);
                RefreshOutputWindow();
            }
        }
        #endregion public IViewModel interface methods

    }
}
