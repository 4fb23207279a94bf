/*
 * Manages the items of a more bar. A private list is the source of truth and is republished as a
 * fresh ObservableCollection after each add or remove. The bar is showable when any item is, and
 * the first and last showable items are marked. At most one extension item is open at a time, and
 * its content is exposed for display. Items call back through OnCanShowChanged and SetExtension,
 * and closing the bar clears the open extension.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class MoreBarViewModel : ObservableObject
    {
        public delegate void ToggleStateChangedDelegate(bool newState);

        /// <summary>
        /// Replaced with a copy of _itemList on each effective Add or Remove, not edited in place.
        /// </summary>
        private ObservableCollection<MoreBarItemBase> _items = new ObservableCollection<MoreBarItemBase>();
        private readonly List<MoreBarItemBase> _itemList = new List<MoreBarItemBase>();

        private bool _canShow;
        private bool _isOpen;
        private ExtMoreItemBase _extensionItem;

        public ToggleStateChangedDelegate ToggleStateChange { get; set; } = null;

        internal void OnCanShowChanged()
        {
            // With no items, or none showable, the bar's CanShow becomes false.
            CanShow = _items.Any(item => item.CanShow);
            CheckListEdges();
        }

        internal void SetExtension(ExtMoreItemBase extension)
        {
            // Null closes every extended item; for example, with extended items A and B, passing B
            // leaves A closed and B open. SetOpen is used so items do not call back here.
            foreach (var item in Items)
            {
                if (item is ExtMoreItemBase ext)
                    ext.SetOpen(ext == extension);
            }
            _extensionItem = extension;
            RaisePropertyChanged(() => SelectedItem);
            RaisePropertyChanged(() => SelectedItemExtension);
        }

        private void CheckListEdges()
        {
            // All flags are cleared first so an item that was at an edge loses its mark.
            foreach(var item in _itemList)
            {
                item.TopItem = false;
                item.BottomItem = false;
            }
            // With four items where only the second and fourth can show, the second becomes
            // TopItem and the fourth BottomItem; a single showable item is both, and none marks
            // nothing.
            var first = _itemList.FirstOrDefault(item => item.CanShow);
            var last = _itemList.LastOrDefault(item => item.CanShow);
            if (first != null)
                first.TopItem = true;
            if (last != null)
                last.BottomItem = true;

        }

        /// <summary>
        /// Get and sets the visibility of the more bar group
        /// </summary>
        public bool CanShow
        {
            get => _canShow;
            set
            {
                _canShow = value;
                RaisePropertyChanged(() => CanShow);
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
                // Listeners hear the new state before any extension is cleared.
                ToggleStateChange?.Invoke(_isOpen);
                // Closing the bar also closes whichever extension item was open.
                if (!_isOpen)
                    SetExtension(null);
            }
        }

        public MoreBarItemBase SelectedItem
        {
            get { return _extensionItem; }
        }

        public ExtMoreItemContentBase SelectedItemExtension
        {
            // Null when no extension is open.
            get { return _extensionItem?.ExtContent; }
        }

        public ObservableCollection<MoreBarItemBase> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
                // Recomputes visibility and edge flags whenever the collection is replaced.
                OnCanShowChanged();
            }
        }

        public void Add(MoreBarItemBase item)
        {
            // Adding an item already present changes nothing.
            if(!_itemList.Contains(item))
            {
                _itemList.Add(item);
                Items = new ObservableCollection<MoreBarItemBase>(_itemList);
                OnCanShowChanged();
            }
        }

        public void Remove(MoreBarItemBase item)
        {
            // Removing an item not in the list changes nothing.
            if (_itemList.Contains(item))
            {
                _itemList.Remove(item);
                Items = new ObservableCollection<MoreBarItemBase>(_itemList);
                OnCanShowChanged();
            }
        }
    }
}
