/*
 * Wraps one logged event for display in the event log list. The constructor builds the display
 * text once: any extended details are folded into Description when there is exactly one, and
 * listed in DisplayItems after any exception text. It also parses a numeric suffix from the event
 * ID into ID_Extension. Group, EventType and Colour are looked up in static tables. They use the
 * extended-category tables when the entry is an ExtendedEventLogEntry, and the plain-category
 * tables otherwise. IsSelected is the only state changed after construction, and the list view
 * reads it to pick entries to copy or save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class EventLogDisplayItemViewModel : ObservableObject
    {
        /// <summary>
        /// Set once by the constructor and changed afterwards only through the protected
        /// Description setter.
        /// </summary>
        private string _description;
        private bool _isSelected;
        /// <summary>
        /// Holds the exception text first, if any, then one "(key - value)" or "(value)" line for
        /// each extended detail.
        /// </summary>
        private ReadOnlyCollection<string> _displayItems;
        private readonly EventLoggerEntry _eventEntry;
        /// <summary>
        /// Non-null only when the wrapped entry is an ExtendedEventLogEntry; it then selects the
        /// extended lookup tables in Group, EventType and Colour.
        /// </summary>
        protected readonly ExtendedLoggingCatagory? _extendedEventLogType;

        public static EventLogDisplayItemViewModel Factory(EventLoggerEntry item)
        {
            return new EventLogDisplayItemViewModel(item);
        }

        /// <summary>
        /// Sets no fields, so _eventEntry stays null and every property that reads the entry would
        /// fail until something else supplies one.
        /// </summary>
        protected EventLogDisplayItemViewModel()
        {

        }

        public EventLogDisplayItemViewModel(EventLoggerEntry entryItem)
        {
            _eventEntry = entryItem;

            string description = entryItem.Description;
            // Details are appended to the summary line only when there is exactly one; with two or
            // more they appear only in DisplayItems. For example "Moved" with the single detail
            // Axis=2 becomes "Moved (Axis - 2)".
            if (entryItem.ExtendedDetails != null && entryItem.ExtendedDetails.Count == 1)
            {
                List<KeyValuePair<string, object>> lstExtended = entryItem.ExtendedDetails.ToList();
                var kvp = lstExtended[0];

                // An empty key drops the "key - " prefix, so a detail with key "" and value 5
                // gives " (5)".
                if (string.IsNullOrEmpty(kvp.Key))
                {
                    description += " (" + lstExtended[0].Value + ")";
                }
                else
                {
                    description += " (" + lstExtended[0].Key + " - " + lstExtended[0].Value + ")";
                }
            }

            // The ID suffix after the first '-' becomes ID_Extension. For example "AB-12" gives
            // position 2, substring "12" and ID_Extension 12. "AB-" or "AB-x" fails TryParse, and
            // an ID with no '-' skips parsing; in both cases the value stays null.
            int splitPosition = IDString.IndexOf('-');
            int iID;
            if (splitPosition >= 0 && int.TryParse(IDString.Substring(splitPosition + 1), out iID))
            {
                ID_Extension = iID;
            }

            Description = description;

            List<string> items = new List<string>();
            if (entryItem.ExceptionDetails != null)
            {
                items.Add(entryItem.ExceptionDetails.ToString());
            }
            if (entryItem.ExtendedDetails != null)
            {
                foreach (KeyValuePair<string, object> kvp in entryItem.ExtendedDetails)
                {
                    // The description variable is reused here as scratch text; Description was
                    // already assigned above, so overwriting the local does not change it.
                    description = " (";
                    if (string.IsNullOrEmpty(kvp.Key))
                    {
                        description += kvp.Value;
                    }
                    else
                    {
                        description += kvp.Key + " - " + kvp.Value;
                    }
                    description += ")";
                    items.Add(description);
                }
            }
            // Assigned once with a fresh list, so the collection bound to the view does not change
            // after construction.
            DisplayItems = new ReadOnlyCollection<string>(items);

            // The as test and the cast both pick out the extended entry subtype; any other entry
            // type leaves _extendedEventLogType null.
            if (entryItem as ExtendedEventLogEntry != null)
            {
                _extendedEventLogType = ((ExtendedEventLogEntry)entryItem).ExtendedType;
            }
        }

        public EventLoggerEntry EventEntry
        {
            get { return _eventEntry; }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            protected set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public ReadOnlyCollection<string> DisplayItems 
        {
            get
            {
                return _displayItems;
            }
            protected set
            {
                _displayItems = value;
                RaisePropertyChanged(() => DisplayItems);
            }
        }

        /// <summary>
        /// Changed by the view as rows are selected; CopyToClipboard and SaveLog read it to collect
        /// the chosen entries.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }


        /// <summary>
        /// Null unless the event ID has a numeric part after its first '-'.
        /// </summary>
        public int? ID_Extension { get; private set; }

        #region Public Properties

        // ReSharper disable once InconsistentNaming
        public string IDString { get { return _eventEntry.EventID; } }

        /// <summary>
        /// Static, so one setting is shared by every item instance.
        /// </summary>
        public static bool ShowID { get; set; }

        /// <summary>
        /// Returns the raw entry description, without the extended detail that Description may add.
        /// </summary>
        public string Message { get { return _eventEntry.Description; } }

        public DateTime Time { get { return _eventEntry.Recorded; } }

        public EventCatagory EventLogType { get { return _eventEntry.Type; } }

        public ExtendedLoggingCatagory? ExtendedEventLogType { get { return _extendedEventLogType; } }

        /// <summary>
        /// Error and Warning map to group 0 and every other category to group 1, including all
        /// extended categories. A category missing from the relevant table throws
        /// KeyNotFoundException here, so a new category needs entries in all three pairs of tables.
        /// </summary>
        public int Group
        {
            get
            {
                return _extendedEventLogType == null
                           ? _eventGroups[_eventEntry.Type]
                           : _extendedEventGroups[_extendedEventLogType.Value];
            }
        }

        /// <summary>
        /// The display name comes from the same category choice as Group, so both tables must hold
        /// the same keys.
        /// </summary>
        public string EventType
        {
            get
            {
                return _extendedEventLogType == null
                           ? _eventNames[_eventEntry.Type]
                           : _extendedEventNames[_extendedEventLogType.Value];
            }
        }

        /// <summary>
        /// Only plain Error entries map to red; every other category, plain or extended, maps to
        /// black.
        /// </summary>
        public Brush Colour
        {
            get
            {
                return _extendedEventLogType == null
                           ? _eventBrushes[_eventEntry.Type]
                           : _extendedEventBrushes[_extendedEventLogType.Value];
            }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// These tables are static and shared by all items; their keys must cover every category an
        /// entry can carry.
        /// </summary>
        private static readonly Dictionary<EventCatagory, string> _eventNames = new Dictionary<EventCatagory, string>
                                                                                    { 
                                                                                        {EventCatagory.Error, "Error"},
                                                                                        {EventCatagory.Warning, "Warning"},
                                                                                        {EventCatagory.Critical, "Critical"},
                                                                                        {EventCatagory.Diagnostics, "Diagnostics"},
                                                                                        {EventCatagory.Information, "Information"},
                                                                                        {EventCatagory.TimeLog, "Time Log"},
                                                                                        {EventCatagory.Header, "Header"}
                                                                                    };
        /// <summary>
        /// RawComms shares the "Comms Rx" label with CommsRx, and MessageExchange shares "Comms Tx"
        /// with CommsTx.
        /// </summary>
        private static readonly Dictionary<ExtendedLoggingCatagory, string> _extendedEventNames = new Dictionary<ExtendedLoggingCatagory, string>
                                                                                    { 
                                                                                        {ExtendedLoggingCatagory.Comms, "Comms"},
                                                                                        {ExtendedLoggingCatagory.RawComms, "Comms Rx"},
                                                                                        {ExtendedLoggingCatagory.CommsRx, "Comms Rx"},
                                                                                        {ExtendedLoggingCatagory.CommsTx, "Comms Tx"},
                                                                                        {ExtendedLoggingCatagory.MessageExchange, "Comms Tx"},
                                                                                      };

        private static readonly Dictionary<EventCatagory, Brush> _eventBrushes = new Dictionary<EventCatagory, Brush>
                                                                                    { 
                                                                                        {EventCatagory.Error, new SolidColorBrush(Colors.Red)},
                                                                                        {EventCatagory.Warning, new SolidColorBrush(Colors.Black)},
                                                                                        {EventCatagory.Critical, new SolidColorBrush(Colors.Black)},
                                                                                        {EventCatagory.Diagnostics, new SolidColorBrush(Colors.Black)},
                                                                                        {EventCatagory.Information, new SolidColorBrush(Colors.Black)},
                                                                                        {EventCatagory.TimeLog, new SolidColorBrush(Colors.Black)},
                                                                                        {EventCatagory.Header, new SolidColorBrush(Colors.Black)}
                                                                                    };

        private static readonly Dictionary<ExtendedLoggingCatagory, Brush> _extendedEventBrushes = new Dictionary<ExtendedLoggingCatagory, Brush>
                                                                                    { 
                                                                                        {ExtendedLoggingCatagory.Comms, new SolidColorBrush(Colors.Black)},
                                                                                        {ExtendedLoggingCatagory.RawComms, new SolidColorBrush(Colors.Black)},
                                                                                        {ExtendedLoggingCatagory.CommsRx, new SolidColorBrush(Colors.Black)},
                                                                                        {ExtendedLoggingCatagory.CommsTx, new SolidColorBrush(Colors.Black)},
                                                                                        {ExtendedLoggingCatagory.MessageExchange, new SolidColorBrush(Colors.Black)},
                                                                                    };
        /// <summary>
        /// These group numbers separate errors and warnings (0) from every other entry (1).
        /// </summary>
        private static readonly Dictionary<EventCatagory, int> _eventGroups = new Dictionary<EventCatagory, int>
                                                                                {
                                                                                    {EventCatagory.Error, 0},
                                                                                    {EventCatagory.Warning, 0},
                                                                                    {EventCatagory.Critical, 1},
                                                                                    {EventCatagory.Diagnostics, 1},
                                                                                    {EventCatagory.Information, 1},
                                                                                    {EventCatagory.TimeLog, 1},
                                                                                    {EventCatagory.Header, 1}
                                                                                };

        private static readonly Dictionary<ExtendedLoggingCatagory, int> _extendedEventGroups = new Dictionary<ExtendedLoggingCatagory, int>
                                                                                {
                                                                                    {ExtendedLoggingCatagory.Comms, 1},
                                                                                    {ExtendedLoggingCatagory.RawComms, 1},
                                                                                    {ExtendedLoggingCatagory.CommsRx, 1},
                                                                                    {ExtendedLoggingCatagory.CommsTx, 1},
                                                                                    {ExtendedLoggingCatagory.MessageExchange, 1},
                                                                                };

        #endregion
    }
}
