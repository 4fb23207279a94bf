/*
 * Models a list of devices to select from, where each top-level entry is either a single device or
 * a group of child devices, inside a collection that tracks the selection and reports
 * serial-number changes. Selection flows upward through ISelectableItemOwner. A single or child
 * item's Selected setter calls its owner's SelectionUpdated. A group then works out its own state
 * from its children and passes the call on, and the collection rebuilds Selected and
 * HasSelections. Items created with a positive delay start disabled until a one-shot timer enables
 * them, and a group passes Enabled on to its children. Disabled items ignore selection changes.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using DeviceManagerCLI;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.Tools.WPF;

    public class SelectableItemBaseViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Told after each accepted selection change: the parent group for a child, the collection
        /// for a top-level entry.
        /// </summary>
        protected ISelectableItemOwner _owner;

        private int _delayEnableTime;

        private System.Threading.Timer _delayEnableTimer;

        private bool _enabled = true;

        public SelectableItemBaseViewModel(ISelectableItemOwner owner, DeviceReference deviceReference,
            string description, int delayEnableTime)
        {
            Device = deviceReference;
            DeviceViewModel = DeviceReferenceViewModel.GetDeviceReferenceViewModel(deviceReference, description);
            _owner = owner;
            // Example: a delay of 2000 leaves Enabled false at construction, and about 2000 ms
            // later the timer callback calls SetEnabled(true). Zero or a negative value enables
            // the item at once and creates no timer.
            if (delayEnableTime > 0)
            {
                _delayEnableTime = delayEnableTime;
                _enabled = false;
                // The state argument carries the delay but the callback ignores it. A period of -1
                // makes the timer fire only once, on a thread-pool thread, so the Enabled
                // notification is raised from that thread.
                _delayEnableTimer = new System.Threading.Timer(state =>
                {
                    DelayEnableTimerFired();
                }, _delayEnableTime, _delayEnableTime, -1);
            }
            else
            {
                _delayEnableTimer = null;
                _enabled = true;
                _delayEnableTime = 0;
            }
        }

        /// <summary>
        /// Runs the virtual SetEnabled, so a group also enables its children, then releases the
        /// timer because it will not fire again.
        /// </summary>
        private void DelayEnableTimerFired()
        {
            SetEnabled(true);
            if (_delayEnableTimer != null)
            {
                _delayEnableTimer.Dispose();
                _delayEnableTimer = null;
            }
        }

        /// <summary>
        /// Virtual so a group can pass the state on to its children. Each Selected setter checks
        /// Enabled before accepting a value.
        /// </summary>
        public virtual void SetEnabled(bool enabled)
        {
            _enabled = enabled;
            RaisePropertyChanged(() => Enabled);
        }

        /// <summary>
        /// Cancels a pending delayed enable. Both RemoveItem overloads on the collection call this
        /// before they drop an item.
        /// </summary>
        public void Dispose()
        {
            if (_delayEnableTimer != null)
            {
                _delayEnableTimer.Dispose();
                _delayEnableTimer = null;
            }
        }

        public bool Enabled => _enabled;

        public virtual bool Selected { get; set; }

        public DeviceReferenceViewModel DeviceViewModel { get; }

        public DeviceReference Device { get; }
    }

    /// <summary>
    /// A top-level entry for one device, owned by the collection.
    /// </summary>
    public class SingleSelectableItemViewModel : SelectableItemBaseViewModel
    {
        private bool _selected;

        public SingleSelectableItemViewModel(ISelectableItemOwner owner, DeviceReference deviceReference,
            string description,int delayEnableTime) 
            : base(owner, deviceReference, description, delayEnableTime)
        {
            _selected = false;
        }

        public override bool Selected
        {
            get { return _selected; }
            set
            {
                // While the item is disabled, an assignment does nothing: no value is stored, no
                // notification is raised, and the owner is not told.
                if (Enabled)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                    _owner.SelectionUpdated();
                }
            }
        }
    }
    
    /// <summary>
    /// A member of a group. It is built with no delay and so starts enabled, and the group controls
    /// its Enabled state after that.
    /// </summary>
    public class ChildSelectableItemViewModel : SelectableItemBaseViewModel
    {
        private bool _selected;

        public ChildSelectableItemViewModel(ISelectableItemOwner owner, DeviceReference deviceReference,
            string description, bool selected = false)
            : base(owner, deviceReference, description,0)
        {
            _selected = selected;
        }

        public override bool Selected
        {
            get { return _selected; }
            set
            {
                if (Enabled)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                    // The owner here is the parent group. Its SelectionUpdated works out the
                    // group's own state and then notifies the collection.
                    _owner.SelectionUpdated();
                }
            }
        }
    }

    public class MultipleSelectableItemViewModel : SelectableItemBaseViewModel, ISelectableItemOwner
    {
        private bool _selected;
        private readonly ChildSelectionMode _selectionMode;

        /// <summary>
        /// Decides how the group's own Selected is derived from its children.
        /// </summary>
        public enum ChildSelectionMode
        {
            SelectNone,
            SelectIfAny,
            SelectIfAll
        }

        private ObservableCollection<ChildSelectableItemViewModel> _selectableItems =
                   new ObservableCollection<ChildSelectableItemViewModel>();

        public MultipleSelectableItemViewModel(ISelectableItemOwner owner, DeviceReference deviceReference,
            string description, ChildSelectionMode selectionMode,int delayEnableTime)
            : base(owner, deviceReference, description,delayEnableTime)
        {
            // Replaces the collection made by the field initializer through the private setter,
            // which raises SelectableItems.
            SelectableItems = new ObservableCollection<ChildSelectableItemViewModel>();
            _selectionMode = selectionMode;
        }


        public override void SetEnabled(bool enabled)
        {
            base.SetEnabled(enabled);
            // Children follow the group's Enabled state, so a delayed group enables its members
            // when its timer fires.
            foreach (var item in _selectableItems)
            {
                item.SetEnabled(enabled);
            }
        }

        public override bool Selected
        {
            get { return _selected; }
            set
            {
                if (Enabled)
                {
                    // The setter never stores value itself. Each child assignment calls back into
                    // this group's SelectionUpdated, which sets _selected according to the mode,
                    // and then the group notifies again. In SelectNone mode _selected keeps its
                    // earlier value, which is false unless set elsewhere.
                    foreach (var item in _selectableItems)
                    {
                        item.Selected = value;
                    }

                    RaisePropertyChanged(() => Selected);
                    _owner.SelectionUpdated();
                }
            }
        }

        public void SelectionUpdated()
        {
            // Example with three children of which one is selected: SelectIfAny gives true and
            // SelectIfAll gives false. With no children, Any gives false and All gives true.
            switch (_selectionMode)
            {
                case ChildSelectionMode.SelectNone:
                    //selected is not changed.
                    break;
                case ChildSelectionMode.SelectIfAny:
                    _selected = _selectableItems.Any(item => item.Selected);
                    break;
                case ChildSelectionMode.SelectIfAll:
                    _selected = _selectableItems.All(item => item.Selected); 
                    break;
            }

            RaisePropertyChanged(() => Selected);
            _owner.SelectionUpdated();
        }

        public ObservableCollection<ChildSelectableItemViewModel> SelectableItems
        {
            get { return _selectableItems; }
            private set
            {
                _selectableItems = value;
                RaisePropertyChanged(() => SelectableItems);
            }
        }

        public void AddAndSortItem(ChildSelectableItemViewModel item)
        {
            var list = _selectableItems.ToList();
            // The child takes the group's current Enabled state. The list is then sorted by
            // Fullname and installed as a new collection through the setter, which replaces the
            // whole collection instead of inserting one item.
            item.SetEnabled(Enabled);
            list.Add(item);
            SelectableItems =
                new ObservableCollection<ChildSelectableItemViewModel>(list.OrderBy(i => i.Device.Fullname));
        }
    }

    /// <summary>
    /// Holds the top-level entries as the owner of singles and groups. It turns selection into
    /// Selected and HasSelections and raises SerialNumbersUpdated when entries come or go.
    /// </summary>
    public class SelectableCollectionViewModel : ObservableObject, ISelectableItemOwner
    {
        public class SerialNumbersUpdatedEventArgs : EventArgs
        {
            public List<string> SerialNos { get;  }
            /// <summary>
            /// True when the event follows an addition and false when it follows a removal.
            /// </summary>
            public bool Loadable { get; }

            public SerialNumbersUpdatedEventArgs(List<string> serialNumbers, bool loadable)
            {
                SerialNos = serialNumbers;
                Loadable = loadable;
            }

        }

        private bool _hasSelections;
        private string _actionLabel;
        private bool _isEnabled;
        private bool _isOpen;
        /// <summary>
        /// Handed to each group this collection creates.
        /// </summary>
        private readonly MultipleSelectableItemViewModel.ChildSelectionMode _selectionMode;

        public event EventHandler<SerialNumbersUpdatedEventArgs> SerialNumbersUpdated;

        #region ISelectableItemOwner impl

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        public SelectableCollectionViewModel(MultipleSelectableItemViewModel.ChildSelectionMode selectionMode)
        {
            _selectionMode = selectionMode;
        }

        public DeviceReference AddDelayedItem(DeviceReference deviceReference, string description, int delayEnableTime)
        {
            return AddItemInternal(deviceReference, description, delayEnableTime);
        }
        public DeviceReference AddItem(DeviceReference deviceReference, string description)
        {
            return AddItemInternal(deviceReference, description);
        }


        private DeviceReference AddItemInternal(DeviceReference deviceReference, string description,int delayEnableTime = 0)
        {
            // A serial that is already present returns null and changes nothing. On success the
            // same reference is returned, so callers can tell the two cases apart.
            if ((_selectableItems.Any(item => item.Device.SerialNo == deviceReference.SerialNo)))
            {
                return null;
            }

            SerialNos.Add(deviceReference.SerialNo);
            // The new single item is owned by this collection. Its delay is passed through, so it
            // may start disabled.
            AddAndSortItem(new SingleSelectableItemViewModel(this, deviceReference, description,delayEnableTime));
            // Sets both the field and the property. The property setter raises IsEnabled, which is
            // true while any entry exists.
            IsEnabled = _isEnabled = SerialNos.Any();
            // SerialNos is rebuilt from the entries on each read, so the event carries a new list
            // that already contains the added serial.
            SerialNumbersUpdated?.Invoke(this, new SerialNumbersUpdatedEventArgs(SerialNos, true));
            return deviceReference;
        }

        public void AddAndSortItem(SelectableItemBaseViewModel item)
        {
            var list = _selectableItems.ToList();
            list.Add(item);
            // Sorted by Fullname. The private setter raises SelectableItems and SerialNos and runs
            // SelectionUpdated. Unlike the group's version, this does not change the item's
            // Enabled state.
            SelectableItems =
                new ObservableCollection<SelectableItemBaseViewModel>(list.OrderBy(i => i.Device.Fullname));
        }

        public void RemoveItem(string id)
        {
            // Every top-level entry with this serial, single or group, is disposed and removed.
            var itemlist = _selectableItems.Where(item => item.Device.SerialNo == id).ToList();
            bool rm = false;
            foreach (var rmitem in itemlist)
            {
                rmitem.Dispose();
                // Removes from the live collection; it does not go through the setter, so the
                // selection summary is recalculated after the loop.
                _selectableItems.Remove(rmitem);
                SerialNos.Remove(id);
                rm = true;
            }

            SelectionUpdated();

            IsEnabled = _isEnabled = SerialNos.Any();

            // The event is raised only when something was removed, but IsEnabled is refreshed in
            // every case.
            if (rm)
            {
                SerialNumbersUpdated?.Invoke(this, new SerialNumbersUpdatedEventArgs(SerialNos, false));
            }
        }

        public void AddGroupDelayedItem(DeviceReference deviceReference, string description,
            List<DeviceReference> subItems, int delayEnableTime)
        {
            AddGroupItemInternal(deviceReference, description, subItems, delayEnableTime);
        }

        public void AddGroupItem(DeviceReference deviceReference, string description, List<DeviceReference> subItems)
        {
            AddGroupItemInternal(deviceReference, description, subItems, 0);
        }


        private void AddGroupItemInternal(DeviceReference deviceReference, string description, List<DeviceReference> subItems,int delayEnableTime)
        {
            bool add = false;

            var foundList = (from it in _selectableItems.AsEnumerable()
                             where it.Device.SerialNo == deviceReference.SerialNo
                             select it).ToList();
            MultipleSelectableItemViewModel subItem;
            if (foundList.Any())
            {
                // If the serial already belongs to a single entry, the cast gives null, and the
                // method returns without adding members or raising the event.
                subItem = foundList.First() as MultipleSelectableItemViewModel;
                if (subItem == null) return;
            }
            else
            {
                SerialNos.Add(deviceReference.SerialNo);
                add = true;
                subItem = new MultipleSelectableItemViewModel(this, deviceReference, description, _selectionMode,delayEnableTime);
                AddAndSortItem(subItem);
            }

            foreach (var member in subItems)
            {
                // Members already in the group are skipped, so calling again only adds the new
                // ones. New children get the group's description, start unselected and have the
                // group as their owner.
                if (subItem.SelectableItems.All(x => x.Device != member))
                {
                    ChildSelectableItemViewModel newitem =  new ChildSelectableItemViewModel(subItem, member, description, false);
                    //If we are delaying enabling items in this list then disable the ITEM not just this child
                    if (delayEnableTime > 0)
                    {
                        newitem.SetEnabled(false);
                    }
                    // AddAndSortItem copies the group's Enabled state onto the child. A newly
                    // created delayed group is still disabled, so its children stay disabled until
                    // the group's timer passes the change down.
                    subItem.AddAndSortItem(newitem);
                }
            }

            IsEnabled = _isEnabled = SerialNos.Any();
            if (add)
            {
                SerialNumbersUpdated?.Invoke(this, new SerialNumbersUpdatedEventArgs(SerialNos, true));
            }
        }
        /// <summary>
        /// Removes the given members from a group and drops the group itself once it has no
        /// children left.
        /// </summary>
        public void RemoveItem(string id, List<DeviceReference> subItems)
        {
            var foundList = (from it in SelectableItems.AsEnumerable()
                             where it.Device.SerialNo == id
                             select it).ToList();
            // Does nothing when the serial is unknown or subItems is empty, and also when the
            // matching entry is a single device.
            if (foundList.Count == 0 || subItems.Count == 0)
            {
                return;
            }
            MultipleSelectableItemViewModel viewModel = foundList.First() as MultipleSelectableItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            foreach (DeviceReference member in subItems)
            {
                // ToList takes a copy, so removing children does not change the collection being
                // enumerated.
                foreach (var childItem in viewModel.SelectableItems.Where(it => it.Device == member).ToList())
                {
                    childItem.Dispose();
                    viewModel.SelectableItems.Remove(childItem);
                }
            }
            bool rm = false;
            if (!viewModel.SelectableItems.Any())
            {
                viewModel.Dispose();
                // This removes from the live collection without going through the setter, so
                // SelectionUpdated is called afterwards to refresh the summary.
                SelectableItems.Remove(viewModel);
                SerialNos.Remove(id);
                rm = true;
            }

            SelectionUpdated();
            
            IsEnabled = _isEnabled = SerialNos.Any();
            if (rm)
            {
                SerialNumbersUpdated?.Invoke(this, new SerialNumbersUpdatedEventArgs(SerialNos, false));
            }
        }
        #endregion

        #region View Properties and commands

        private ObservableCollection<SelectableItemBaseViewModel> _selectableItems =
            new ObservableCollection<SelectableItemBaseViewModel>();

        public ObservableCollection<SelectableItemBaseViewModel> SelectableItems
        {
            get => _selectableItems;
            private set
            {
                _selectableItems = value;
                RaisePropertyChanged(() => SelectableItems);
                RaisePropertyChanged(() => SerialNos);
                SelectionUpdated();
            }
        }


        public List<string> SerialNos
        {
            get
            {
                // Built anew from the entries on every read, so each caller gets its own list.
                return _selectableItems.Select(item => item.Device.SerialNo).ToList();
            }
        }

        private List<SelectableItemBaseViewModel> _selected = new List<SelectableItemBaseViewModel>();
        /// <summary>
        /// The top-level entries whose Selected is true, refreshed by SelectionUpdated.
        /// </summary>
        public List<SelectableItemBaseViewModel> Selected
        {
            get => _selected;
            private set
            {
                _selected = value; 
                RaisePropertyChanged(() => Selected);
            }
        }

        
        public List<DeviceReference> SelectedID
        {
            get
            {
                // Worked out on demand from top-level entries only. A group's children are never
                // listed, only the group's device when the group itself counts as selected.
                return _selectableItems.Where(item => item.Selected).Select(item => item.Device).ToList();
            }
        }

        public bool HasSelections
        {
            get => _hasSelections;
            private set
            {
                _hasSelections = value;
                RaisePropertyChanged(() => HasSelections);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public string ActionLabel
        {
            get => _actionLabel;
            set
            {
                _actionLabel = value;
                RaisePropertyChanged(() => ActionLabel);
            }
        }

        /// <summary>
        /// Created on first read and cached in the command fields at the end of the class. The
        /// other two commands work the same way.
        /// </summary>
        public ICommand ClickSelectAllCommand => _getSelectAllCommand ??
            (_getSelectAllCommand = new RelayCommand(SelectAll));

        public void ClearAll()
        {
            // Each assignment goes through the item's setter, so disabled entries keep their state
            // and every accepted change triggers SelectionUpdated.
            foreach (var item in _selectableItems)
            {
                item.Selected = false;
            }
        }

        public void SelectAll()
        {
            foreach (var item in _selectableItems)
            {
				item.Selected = true;
            }

        }
        public ICommand ClickClearAllCommand => _getClearAllCommand ??
            (_getClearAllCommand = new RelayCommand(ClearAll));

        public ICommand ClickActionCommand => _getActionCommand 
            ?? (_getActionCommand = new RelayCommand(DoAction));

        private void DoAction()
        {
            // Closes the popup before raising ActionRaised, and passes null as the event
            // arguments.
            IsOpen = false;
            ActionRaised?.Invoke(this, null);
        }

        public event EventHandler ActionRaised;
        #endregion

        #region Helpers
        public void SelectionUpdated()
        {
            Selected = _selectableItems.Where(item => item.Selected).ToList();
            // A group counts when any child is selected even if the group's own Selected is false.
            // Example: in SelectNone mode with one child checked, HasSelections is true while
            // Selected leaves the group out.
            HasSelections = _selectableItems.Any(item => item.Selected) ||
                            _selectableItems.OfType<MultipleSelectableItemViewModel>().Any(item =>
                                item.SelectableItems.Any(subItem => subItem.Selected));
        }
        #endregion
        private ICommand _getSelectAllCommand;
        private ICommand _getClearAllCommand;
        private ICommand _getActionCommand;
    }
}
