/*
 * Lists the usable TIA ranges as selectable elements and tracks which one is current. Elements are
 * built from the range enum's descriptions, limited to values at or above the first usable one and
 * numbered from 1. Each element holds its owner, and setting an element's IsSelected to true calls
 * SetSelectedItem with setValue true. That call updates every element's flag and raises
 * ItemSelectedEvent. Device-driven updates call SetSelectedItem with setValue false, so they
 * change only the display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public class KCubeRangeViewModel : ObservableObject, IKCubeRangeElementOwner
    {
        public class SelectedRangeEventArgs : EventArgs
        {
            public SelectedRangeEventArgs(KTIARangeParameters.KTIARange item)
            {
                SelectedItem = item;
            }

            public KTIARangeParameters.KTIARange SelectedItem
            {
                get;
                private set;
            }
        }

        private ObservableCollection<KCubeRangeElementViewModel> _collection;
        private KTIARangeParameters.KTIARange _range;

        /// <summary>
        /// Static and shared by all instances. Each description serves both as an element's tooltip
        /// and as the RangeLimit text.
        /// </summary>
        private static readonly Dictionary<KTIARangeParameters.KTIARange, string> _rangeLimits = EnumAttribute.EnumDescriptions<KTIARangeParameters.KTIARange>();
        private readonly KTIARangeParameters.KTIARange _firstUsableElement;

        public event EventHandler<SelectedRangeEventArgs> ItemSelectedEvent;

        public KCubeRangeViewModel(KTIARangeParameters.KTIARange firstUsableElement)
        {
            _firstUsableElement = firstUsableElement;
            _range = firstUsableElement;

            // Ranges below firstUsableElement are left out, so element numbering and RangeIndex
            // both start from that value.
            List<KCubeRangeElementViewModel> viewModels = _rangeLimits.Where(l => l.Key >= _firstUsableElement).Select(m => new KCubeRangeElementViewModel(this, IndexStr(m.Key), m.Key, m.Value)).ToList();

            Collection = new ObservableCollection<KCubeRangeElementViewModel>(viewModels);
        }


        #region Public Methods

        public void SetSelectedItem(KTIARangeParameters.KTIARange id, bool setValue)
        {
            // Assigning Range announces the range, its index and its limit. Every element is then
            // flagged, so only the one matching id is selected, or none if id is not in the list.
            Range = id;

            foreach (var item in _collection)
            {
                item.SetSelected(item.ID == id);
            }

            // The event is raised only for user-initiated selections and only when something is
            // subscribed.
            if (setValue && (null != ItemSelectedEvent))
            {
                ItemSelectedEvent(this, new SelectedRangeEventArgs(id));
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<KCubeRangeElementViewModel> Collection
        {
            get
            {
                return _collection;
            }

            set
            {
                _collection = value;
                RaisePropertyChanged(() => Collection);
            }
        }

        public KTIARangeParameters.KTIARange Range
        {
            get
            {
                return _range;
            }

            private set
            {
                _range = value;
                RaisePropertyChanged(() => Range);
                RaisePropertyChanged(() => RangeIndex);
                RaisePropertyChanged(() => RangeLimit);
            }
        }

        public string IndexStr(KTIARangeParameters.KTIARange item)
        {
            // Enum subtraction yields the underlying difference, e.g. a range whose value is two
            // above the first usable one gives "3".
            return String.Format("{0}", (item - _firstUsableElement) + 1);
        }

        public int RangeIndex
        {
            get
            {
                // This is the zero-based counterpart of IndexStr. It is negative if the device
                // reports a range below the first usable one.
                return _range - _firstUsableElement;
            }
        }

        public string RangeLimit
        {
            get
            {
                // Falls back to fixed text when Range has no description.
                return _rangeLimits.ContainsKey(Range) ? _rangeLimits[Range] : "Out of Range";
            }
        }
        #endregion
    }

    public class KCubeRangeElementViewModel : ObservableObject
    {
        private readonly string _name;
        private readonly KTIARangeParameters.KTIARange _id;
        private readonly string _toolTip;
        private readonly IKCubeRangeElementOwner _owner;
        private bool _isSelected;

        public KCubeRangeElementViewModel(IKCubeRangeElementOwner owner, string name, KTIARangeParameters.KTIARange id, string toolTip)
        {
            _owner = owner;
            _name = name;
            _id = id;
            _toolTip = toolTip;
        }

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Tooltip
        {
            get
            {
                return _toolTip;
            }

        }

        public KTIARangeParameters.KTIARange ID
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Sets the flag without going through the owner. SetSelectedItem uses it on every element,
        /// which avoids re-entering the selection logic.
        /// </summary>
        public void SetSelected(bool selected)
        {
            _isSelected = selected;
            RaisePropertyChanged(() => IsSelected);
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Assigning false is ignored. Assigning true goes through the owner, which then
                // calls SetSelected on this element and all the others.
                if (value)
                {
                    _owner.SetSelectedItem(_id, true);
                }
            }
        }
        #endregion
    }
}
