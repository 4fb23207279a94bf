/*
 * Builds the TIA range selector. RangeViewModel creates one element for each named range from the
 * first usable one upward, numbers them from 1 and holds the current range. A clicked element
 * reports to its owner through IRangeElementOwner. The owner marks only the matching element as
 * selected and raises ItemSelectedEvent only when setValue is true. Device-driven updates pass
 * false, so they change the selection without firing the event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    /// <summary>
    /// Lets an element pass a click to its selector without depending on RangeViewModel itself.
    /// </summary>
    public interface IRangeElementOwner
    {
        void SetSelectedItem(TIARangeParameters.TIARange id, bool setValue);
    }

    public class RangeElementViewModel : ObservableObject
    {
        private readonly string _name;
        private readonly TIARangeParameters.TIARange _id;
        private readonly string _toolTip;
        private readonly IRangeElementOwner _owner;
        private bool _isSelected;

        public RangeElementViewModel(IRangeElementOwner owner, string name, TIARangeParameters.TIARange id, string toolTip)
        {
            _owner = owner;
            _name = name;
            _id = id;
            _toolTip = toolTip;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Tooltip
        {
            get { return _toolTip; }
        }

        public TIARangeParameters.TIARange ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Used only by the owner. It changes the flag without calling back, which keeps
        /// SetSelectedItem from recursing through IsSelected.
        /// </summary>
        public void SetSelected(bool selected)
        {
            _isSelected = selected;
            RaisePropertyChanged(() => IsSelected);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Only true is acted on: unchecking is ignored, because the owner clears the other
            // elements through SetSelected when one is chosen.
            set
            {
                if (value)
                {
                    _owner.SetSelectedItem(_id, true);
                }
            }
        }
    }


    public class RangeViewModel : ObservableObject, IRangeElementOwner
    {
        public class SelectedRangeEventArgs : EventArgs
        {
            public SelectedRangeEventArgs(TIARangeParameters.TIARange item)
            {
                SelectedItem = item;
            }

            public TIARangeParameters.TIARange SelectedItem { get; private set; }
        }

        public event EventHandler<SelectedRangeEventArgs> ItemSelectedEvent;

        private ObservableCollection<RangeElementViewModel> _collection;
        private TIARangeParameters.TIARange _range;
        private readonly TIARangeParameters.TIARange _firstUsableElement;


        public RangeViewModel(TIARangeParameters.TIARange firstUsableElement)
        {
            _firstUsableElement = firstUsableElement;
            _range = firstUsableElement;
            // The filter compares enum values, so ranges below firstUsableElement get no element.
            // Each element's name is its 1-based position string, and its tooltip is the unit
            // label from the table.
            Collection = new ObservableCollection<RangeElementViewModel>(_rangeLimits.Where(l => l.Key >= _firstUsableElement).Select(m => new RangeElementViewModel(this, IndexStr(m.Key), m.Key, m.Value)));
        }

        public void SetSelectedItem(TIARangeParameters.TIARange id, bool setValue)
        {
            // Range is set even for an id with no element; no element is then marked selected.
            Range = id;
            foreach (RangeElementViewModel element in _collection)
            {
                element.SetSelected(element.ID == id);
            }

            // The event is raised only for user-driven selections; a null check skips it when
            // there are no subscribers.
            if (setValue && ItemSelectedEvent != null)
            {
                ItemSelectedEvent(this, new SelectedRangeEventArgs(id));
            }
        }

        public ObservableCollection<RangeElementViewModel> Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                RaisePropertyChanged(() => Collection);
            }
        }


        /// <summary>
        /// Maps each range to a unit label. It includes ranges below the first usable one, so
        /// RangeLimit can still name them.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<TIARangeParameters.TIARange,string> _rangeLimits = new System.Collections.Generic.Dictionary<TIARangeParameters.TIARange, string>()
        {
            {TIARangeParameters.TIARange.Range3nA, "3nA"},
            {TIARangeParameters.TIARange.Range10nA, "10nA"},
            {TIARangeParameters.TIARange.Range30nA, "30nA"},
            {TIARangeParameters.TIARange.Range100nA, "100nA"},
            {TIARangeParameters.TIARange.Range300nA,"300nA"},
            {TIARangeParameters.TIARange.Range1uA, "1µA"},
            {TIARangeParameters.TIARange.Range3uA, "3µA"},
            {TIARangeParameters.TIARange.Range10uA, "10µA"},
            {TIARangeParameters.TIARange.Range30uA, "30µA"},
            {TIARangeParameters.TIARange.Range100uA, "100µA"},
            {TIARangeParameters.TIARange.Range300uA, "300µA"},
            {TIARangeParameters.TIARange.Range1mA, "1mA"},
            {TIARangeParameters.TIARange.Range3mA, "3mA"},
            {TIARangeParameters.TIARange.Range10mA, "10mA"}
        };


        /// <summary>
        /// Numbers from 1 by enum distance: the first usable range gives "1", and a range whose
        /// enum value is two above it gives "3".
        /// </summary>
        public string IndexStr(TIARangeParameters.TIARange item)
        {
            int id = 1 + (item - _firstUsableElement);
            return String.Format("{0}", id);
        }


        public TIARangeParameters.TIARange Range
        {
            get { return _range; }
            private set
            {
                _range = value;
                RaisePropertyChanged(() => Range);
                RaisePropertyChanged(() => RangeIndex);
                RaisePropertyChanged(() => RangeLimit);
            }
        }

        /// <summary>
        /// Zero-based counterpart of IndexStr: the first usable range gives 0.
        /// </summary>
        public int RangeIndex
        {
            get { return _range - _firstUsableElement; }
        }

        public string RangeLimit
        {
            // A range missing from the table shows "Out of Range" rather than throwing.
            get { return _rangeLimits.ContainsKey(Range) ? _rangeLimits[Range] : "Out of Range";  }
        }

    }
}
