/*
 * Keeps a list of selectable items, some of which carry their own selectable sub-items, for a
 * popup picker with select-all, clear-all and one action button. Items are added and removed by
 * string ID through the AddItem and RemoveItem overloads. Each of these calls resets IsEnabled
 * from whether any items remain. Selection state lives on each item, and SelectionUpdated
 * recomputes Selected and HasSelections from it; it runs after removals and when the collection is
 * replaced. Every item is created with this instance, or with its parent item, as owner. The
 * action command closes the popup and then raises ActionRaised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class SelectableCollectionViewModel : ObservableObject, ISelectableItemOwner
    {
        /// <summary>
        /// Passed to every multi-level item created by the sub-item AddItem overload; it is fixed
        /// for the life of the instance.
        /// </summary>
        private readonly MultipleSelectableItemViewModel.ChildSelectionMode _selectionMode;
        private bool _hasSelections;
        private string _actionLabel;
        private bool _isEnabled;
        private bool _isOpen;
        private ICommand _getSelectAllCommand;
        private ICommand _getClearAllCommand;
        private ICommand _getActionCommand;

        public SelectableCollectionViewModel(MultipleSelectableItemViewModel.ChildSelectionMode selectionMode)
        {
            _selectionMode = selectionMode;
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        public void AddItem(string newItem, string description)
        {
            // Top-level IDs are unique: adding an existing ID is ignored, whether the existing
            // entry is single or multi-level.
            if (_selectableItems.Any(item => item.ID == newItem)) return;
            Items.Add(newItem);
            _selectableItems.Add(new SingleSelectableItemViewModel(this, newItem, description, false));
            // Items is rebuilt from _selectableItems on each read, so this already reflects the
            // item just added.
            IsEnabled = Items.Any();
        }
        public void RemoveItem(string id)
        {
            // Matches are copied with ToList so the collection is not changed while it is
            // enumerated. An unknown ID removes nothing but still refreshes IsEnabled and the
            // selection.
            foreach (var item in _selectableItems.Where(item => item.ID == id).ToList())
            {
                _selectableItems.Remove(item);
                var theId = id;
                Items.Remove(theId);
            }
            IsEnabled = Items.Any();
            // Recomputed because a removed item may have been selected.
            SelectionUpdated();
        }
        /// <summary>
        /// Adds a multi-level item, or merges sub-items into an existing one with the same ID; if
        /// that ID belongs to a single item, nothing changes. Example: with "A" holding sub-item
        /// "x", passing "A" and ["x", "y"] adds only "y".
        /// </summary>
        public void AddItem(string newItem, string description, List<string> subItems)
        {
            List<SelectableItemBaseViewModel> selectableItems = SelectableItems.AsEnumerable().Where(it => it.ID == newItem).ToList();
            MultipleSelectableItemViewModel item;
            if (selectableItems.Any())
            {
                item = selectableItems.First() as MultipleSelectableItemViewModel;
                if (item == null) return;
            }
            else
            {
                var newID = newItem;
                Items.Add(newID);
                item = new MultipleSelectableItemViewModel(this, newItem, description, _selectionMode);
                SelectableItems.Add(item);
            }
            foreach (string subItem in subItems)
            {
                if (item.SelectableItems.All(x => x.ID != subItem))
                {
                    // Sub-items are owned by the parent item rather than by this collection, and
                    // get an empty description.
                    item.SelectableItems.Add(new SingleSelectableItemViewModel(item, subItem, "", false));
                }
            }
            IsEnabled = Items.Any();
        }
        public void RemoveItem(string id, List<string> subItems)
        {
            List<SelectableItemBaseViewModel> selectableItems = SelectableItems.AsEnumerable().Where(it => it.ID == id).ToList();
            // Nothing happens for an unknown ID or an empty sub-item list.
            if (selectableItems.Count == 0 || subItems.Count == 0) return;
            MultipleSelectableItemViewModel item = selectableItems.First() as MultipleSelectableItemViewModel;
            if (item == null) return;
            foreach (string subItem in subItems)
            {
                foreach (var selectableItem in item.SelectableItems.Where(it => it.ID == subItem).ToList())
                {
                    item.SelectableItems.Remove(selectableItem);
                }
            }
            // Example: "A" with ["x", "y"] and subItems ["x", "y"] leaves no sub-items, so "A"
            // itself is removed; subItems ["x"] keeps "A" with "y".
            if (!item.SelectableItems.Any())
            {
                SelectableItems.Remove(item);
                Items.Remove(id);
            }
            IsEnabled = Items.Any();
            SelectionUpdated();
        }

        private ObservableCollection<SelectableItemBaseViewModel> _selectableItems =
            new ObservableCollection<SelectableItemBaseViewModel>();

        public ObservableCollection<SelectableItemBaseViewModel> SelectableItems
        {
            get => _selectableItems;
            // Replacing the collection also changes the derived Items list, so both are announced
            // and selection is recomputed from the new items.
            set
            {
                _selectableItems = value;
                RaisePropertyChanged(() => SelectableItems);
                RaisePropertyChanged(() => Items);
                SelectionUpdated();
            }
        }
        public List<string> Items => _selectableItems.Select(item => item.ID).ToList();

        private List<SelectableItemBaseViewModel> _selected = new List<SelectableItemBaseViewModel>();
        public List<SelectableItemBaseViewModel> Selected
        {
            get => _selected;
            private set {
                _selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }
        /// <summary>
        /// Computed from the items' flags on each read, so it can differ from Selected until
        /// SelectionUpdated runs.
        /// </summary>
        public List<string> SelectedID => _selectableItems.Where(item => item.Selected).Select(item => item.ID).ToList();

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
        /// Each command is created on first access, and the same instance is returned afterwards.
        /// </summary>
        public ICommand ClickSelectAllCommand => _getSelectAllCommand ?? (_getSelectAllCommand = new RelayCommand(SelectAll));
        public ICommand ClickClearAllCommand => _getClearAllCommand ?? (_getClearAllCommand = new RelayCommand(ClearAll));
        public ICommand ClickActionCommand => _getActionCommand ?? (_getActionCommand = new RelayCommand(DoAction));

        public event EventHandler ActionRaised;
        public void ClearAll()
        {
            // Sets the flag on top-level items only; this loop does not touch sub-items.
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

        private void DoAction()
        {
            // The popup is closed before handlers run, so a handler already sees IsOpen as false;
            // the event carries null arguments.
            IsOpen = false;
            ActionRaised?.Invoke(this, null);
        }


        public void SelectionUpdated()
        {
            // Selected lists only top-level items that are themselves selected. HasSelections is
            // also true when any sub-item of a multi-level item is selected. For example, one
            // ticked sub-item under an unticked parent gives an empty Selected but HasSelections
            // true.
            Selected = _selectableItems.Where(item => item.Selected).ToList();
            HasSelections = _selectableItems.Any(item => item.Selected) ||
                            _selectableItems.OfType<MultipleSelectableItemViewModel>()
                                .Any(item => item.SelectableItems.Any(subItem => subItem.Selected));
        }
    }
}
