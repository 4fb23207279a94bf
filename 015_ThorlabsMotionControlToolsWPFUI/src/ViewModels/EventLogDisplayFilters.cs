/*
 * Parses log index strings into up to two integer parts with flags, and supplies display filters
 * that test such an index. Every filter implements IEventLogDisplayFilter with a fixed Mode and a
 * Filter predicate. Each filter but the pass-all one keeps its owner and calls the owner's
 * RebuildOutput after every setting change, so the owner rebuilds its output right after each
 * edit. The Device filter keeps three fixed options first, followed by added options that are
 * matched against the raw index string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    /// <summary>
    /// Equality, hashing and ordering use only V1 and V2. For example "$5" and "5" are equal even
    /// though their Value and IsDollarId differ.
    /// </summary>
    public class EventLogItemIndex : IEquatable<EventLogItemIndex>, IComparable<EventLogItemIndex>
    {
        private readonly int? _v2;

        /// <summary>
        /// A null or empty string leaves V1 at 0, makes IsDollarId true and is not numeric.
        /// Otherwise only digits and '-' are kept. For example "$12345678-3" becomes groups
        /// "12345678" and "3", giving V1 12345678, V2 3, IsNumeric true and IsDevice true (eight
        /// digits). "abc" gives one empty group that fails to parse. "-5" and "1-2-3" give an empty
        /// first group or three groups, and neither is numeric.
        /// </summary>
        public EventLogItemIndex(string value)
        {
            Value = value;
            V1 = 0;
            _v2 = null;
            IsDollarId = true;
            IsNumeric = false;
            IsDevice = false;

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            IsDollarId = value.StartsWith("$");
            string digitString = new string(value.Where(c => (c >= '0' && c <= '9') || c == '-').ToArray());
            string[] digitGroup = digitString.Split(new []{'-'});

            if (digitGroup.Length == 1 && int.TryParse(digitGroup[0], out int digit))
            {
                V1 = digit;
                IsNumeric = true;
                IsDevice = digit >= 10000000 && digit <= 99999999;
            }

            if (digitGroup.Length == 2 && int.TryParse(digitGroup[0], out int d1) && int.TryParse(digitGroup[1], out int d2))
            {
                V1 = d1;
                _v2 = d2;
                IsNumeric = true;
                IsDevice = d1 >= 10000000 && d1 <= 99999999;
            }
        }

        /// <summary>
        /// Copies the parsed parts and flags but not Value.
        /// </summary>
        public EventLogItemIndex(EventLogItemIndex p)
        {
            V1 = p.V1;
            _v2 = p._v2;
            IsDollarId = p.IsDollarId;
            IsDevice = p.IsDevice;
            IsNumeric = p.IsNumeric;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public string Value { get; }

        public int V1 { get; }

        public int? V2 => _v2;

        public bool IsDollarId { get; }

        public bool IsDevice { get; }

        public bool IsNumeric { get; }

        /// <summary>
        /// Orders by V1, then by V2. An index without V2 sorts before one with V2 and the same V1,
        /// and any index sorts after null.
        /// </summary>
        public int CompareTo(EventLogItemIndex v)
        {
            if (v == null)
            {
                return 1;
            }

            if (V1 != v.V1)
            {
                return V1.CompareTo(v.V1);
            }

            if (V2.HasValue)
            {
                return !v.V2.HasValue ? 1 : V2.Value.CompareTo(v.V2.Value);
            }

            return v.V2.HasValue ? -1 : 0;
        }

        #region IEquatable Members

        public override bool Equals(object obj)
        {
            EventLogItemIndex li = obj as EventLogItemIndex;

            if (li == null)
            {
                return false;
            }

            return Equals(li);
        }

        public bool Equals(EventLogItemIndex obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!V1.Equals(obj.V1))
            {
                return false;
            }

            if (V2.HasValue)
            {
                return obj.V2.HasValue && V2.Value.Equals(obj.V2.Value);
            }

            return !obj.V2.HasValue;
        }

        public static bool operator ==(EventLogItemIndex v1, EventLogItemIndex v2)
        {
            if (ReferenceEquals(v1, v2))
            {
                return true;
            }
            if (((object)v1 == null) || ((object)v2 == null))
            {
                return false;
            }

            return v1.Equals(v2);
        }

        public static bool operator !=(EventLogItemIndex v1, EventLogItemIndex v2)
        {
            if (ReferenceEquals(v1, v2))
            {
                return false;
            }
            if (((object)v1 == null) || ((object)v2 == null))
            {
                return true;
            }

            return !(v1.Equals(v2));
        }

        /// <summary>
        /// Equal indexes always hash alike, because the hash is built from the same V1 and V2 that
        /// Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return V1.GetHashCode() | V2.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            return Value;
        }
    }

    public class EventLogDisplayFilterItemAll : ObservableObject, IEventLogDisplayFilter
    {
        public bool Filter(EventLogItemIndex value)
        {
            return true;
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.None;
    }

    public class EventLogDisplayFilterItemEquals : ObservableObject, IEventLogDisplayFilter
    {
        private readonly IEventLogDisplayFilterOwner _owner;
        private string _filterValue;

        public EventLogDisplayFilterItemEquals(IEventLogDisplayFilterOwner owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Compares the raw index string with == (ordinal, case-sensitive). A whole-string match is
        /// needed, so "12" does not match "$12".
        /// </summary>
        public bool Filter(EventLogItemIndex value)
        {
            return value.Value == FilterValue;
        }

        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value;
                RaisePropertyChanged(() => FilterValue);
                _owner?.RebuildOutput();
            }
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.Equals;
    }

    public class EventLogDisplayFilterItemContains : ObservableObject, IEventLogDisplayFilter
    {
        private readonly IEventLogDisplayFilterOwner _owner;
        private string _filterValue;
        private bool _startsWith;

        public EventLogDisplayFilterItemContains(IEventLogDisplayFilterOwner owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Uses an ordinal search of the raw string. For example "$123" with FilterValue "12" finds
        /// index 1, so it passes unless StartsWith demands index 0.
        /// </summary>
        public bool Filter(EventLogItemIndex value)
        {
            
            int index = value.Value.IndexOf(FilterValue, StringComparison.Ordinal);
            return (index >= 0) && (!StartsWith || (index == 0));
        }

        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value;
                RaisePropertyChanged(() => FilterValue);
                _owner?.RebuildOutput();
            }
        }

        public bool StartsWith
        {
            get { return _startsWith; }
            set
            {
                _startsWith = value;
                RaisePropertyChanged(() => StartsWith);
                _owner?.RebuildOutput();
            }
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.Contains;
    }

    public class EventLogDisplayFilterItemBetween : ObservableObject, IEventLogDisplayFilter
    {
        private readonly IEventLogDisplayFilterOwner _owner;
        private int _lowerValue;
        private int _upperValue;

        public EventLogDisplayFilterItemBetween(IEventLogDisplayFilterOwner owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The test is inclusive and checks only V1, with V2 ignored. Both bounds start at 0, so at
        /// first only numeric indexes whose V1 is 0 pass. With 5 to 10, "7-2" passes.
        /// </summary>
        public bool Filter(EventLogItemIndex value)
        {
            return value.IsNumeric && (value.V1 >= LowerValue) && (value.V1 <= UpperValue);
        }

        public int LowerValue
        {
            get { return _lowerValue; }
            set
            {
                _lowerValue = value;
                RaisePropertyChanged(() => LowerValue);
                _owner?.RebuildOutput();
            }
        }

        public int UpperValue
        {
            get { return _upperValue; }
            set
            {
                _upperValue = value;
                RaisePropertyChanged(() => UpperValue);
                _owner?.RebuildOutput();
            }
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.Between;
    }
    
    public class EventLogDisplayFilterItemInList : ObservableObject, IEventLogDisplayFilter
    {
        private readonly IEventLogDisplayFilterOwner _owner;
        private ObservableCollection<string> _items = new ObservableCollection<string>();

        public EventLogDisplayFilterItemInList(IEventLogDisplayFilterOwner owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// An empty list passes every index. Otherwise the raw string must equal one entry exactly.
        /// </summary>
        public bool Filter(EventLogItemIndex value)
        {
            return (_items.Count == 0) || (_items.Contains(value.Value));
        }

        public ObservableCollection<string> FilterValues
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => FilterValues);
                _owner?.RebuildOutput();
            }
        }

        /// <summary>
        /// Duplicates are ignored, so nothing is added and no rebuild happens. Editing FilterValues
        /// directly does not rebuild either, because only the setter, AddFilterItem and
        /// RemoveFilterItem call the owner.
        /// </summary>
        public void AddFilterItem(string value)
        {
            if (!FilterValues.Contains(value))
            {
                FilterValues.Add(value);
                _owner?.RebuildOutput();
            }
        }

        /// <summary>
        /// Removes every copy of the value and rebuilds once per copy removed.
        /// </summary>
        public void RemoveFilterItem(string value)
        {
            while (FilterValues.Contains(value))
            {
                FilterValues.Remove(value);
                _owner?.RebuildOutput();
            }
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.In;
    }

    public class EventLogDisplayFilterItemDevice : ObservableObject, IEventLogDisplayFilter
    {
        private readonly IEventLogDisplayFilterOwner _owner;
        private ObservableCollection<string> _filterOptions;
        private string _option;
        private List<string> _options = new List<string>() { "All Entries", "All Devices", "Non Device Entries" };

        /// <summary>
        /// Assigns _option directly, so building the filter does not call the owner's
        /// RebuildOutput.
        /// </summary>
        public EventLogDisplayFilterItemDevice(IEventLogDisplayFilterOwner owner)
        {
            _owner = owner;
            _option = _options[0];
            FilterOptions = new ObservableCollection<string>(_options);
        }

        /// <summary>
        /// The first three options are matched by position in _options. Any other option passes
        /// only the index whose raw string equals it, such as one added device serial.
        /// </summary>
        public bool Filter(EventLogItemIndex value)
        {
            if (_option == _options[0])
            {
                return true;
            }

            if (_option == _options[1])
            {
                return value.IsDevice;
            }

            if (_option == _options[2])
            {
                return !value.IsDevice;
            }

            return _option == value.Value;
        }

        public string FilterOption
        {
            get { return _option; }
            set
            {
                _option = value;
                RaisePropertyChanged(() => FilterOption);
                _owner?.RebuildOutput();
            }
        }

        public ObservableCollection<string> FilterOptions
        {
            get { return _filterOptions; }
            set
            {
                _filterOptions = value;
                RaisePropertyChanged(() => FilterOptions);
            }
        }

        /// <summary>
        /// Values already present are skipped, as AddFilterItem does.
        /// </summary>
        public void SetFilterItems(List<string> items)
        {
            foreach (string item in items)
            {
                AddFilterItem(item);
            }
        }

        /// <summary>
        /// Returns a copy that also holds the three fixed options.
        /// </summary>
        public List<string> GetFilterItems()
        {
            return _options.ToList();
        }

        /// <summary>
        /// Replaces FilterOptions with a new collection instead of editing it, so the
        /// property-change event carries the new list to the binding.
        /// </summary>
        public void AddFilterItem(string value)
        {
            if (!_options.Contains(value))
            {
                _options.Add(value);
                FilterOptions = new ObservableCollection<string>(_options);
            }
        }

        /// <summary>
        /// Index 0 to 2 are the fixed options and a missing value gives -1, so neither case removes
        /// anything. If the removed option was selected, the filter falls back to "All Entries"
        /// through the setter, which triggers a rebuild.
        /// </summary>
        public void RemoveFilterItem(string value)
        {
            int index = _options.IndexOf(value);

            if (index > 2)
            {
                _options.Remove(value);
                FilterOptions = new ObservableCollection<string>(_options);

                if (FilterOption == value)
                {
                    FilterOption = _options[0];
                }
            }
        }

        public EventLogFilterTypes Mode => EventLogFilterTypes.Device;
    }
}
