/*
 * Models selectable entries for a list. Single items store their own selection, and group items
 * derive theirs from their children. Each item reports selection changes to an
 * ISelectableItemOwner. A group is itself an owner, so a change can pass up from a child through
 * its group to the group's owner.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class SelectableItemBaseViewModel : ObservableObject
    {
        protected ISelectableItemOwner _owner;
        /// <summary>
        /// Without a separate text, the ID is also used as the display text, and the extended
        /// description is left null.
        /// </summary>
        public SelectableItemBaseViewModel(ISelectableItemOwner owner, string id, string description)
        {
            _owner = owner;
            _id = id;
            _text = _id;
            _description = description;
        }
        public SelectableItemBaseViewModel(ISelectableItemOwner owner, string id, string text, string description)
        {
            _owner = owner;
            _id = id;
            _description = description;
            // A null or empty text falls back to the ID.
            _text = string.IsNullOrEmpty(text) ? _id : text;
            _extendedDescription = "";
        }
        private string _text;
        private string _id;
        private string _description;
        private string _extendedDescription;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged(() => ID);
            }
        }
        /// <summary>
        /// Derived from the description, so the Description setter raises a change for both
        /// properties.
        /// </summary>
        public bool ShowDescription
        {
            get
            {
                return !string.IsNullOrEmpty(_description);
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
                RaisePropertyChanged(() => ShowDescription);
            }
        }
        public bool ShowExtendedDescription
        {
            get
            {
                return !string.IsNullOrEmpty(_extendedDescription);
            }
        }
        public string ExtendedDescription
        {
            get
            {
                return _extendedDescription;
            }
            set
            {
                _extendedDescription = value;
                RaisePropertyChanged(() => ExtendedDescription);
                RaisePropertyChanged(() => ShowExtendedDescription);
            }
        }
        public virtual bool Selected { get; set; }
    }

    public class SingleSelectableItemViewModel : SelectableItemBaseViewModel
    {
        public SingleSelectableItemViewModel(ISelectableItemOwner owner, string id, string description, bool selected = false) : base(owner, id, description)
        {
            _selected = selected;
        }
        public SingleSelectableItemViewModel(ISelectableItemOwner owner, string id, string text, string description, bool selected = false) : base(owner, id, text, description)
        {
            _selected = selected;
        }

        private bool _selected;
        public override bool Selected
        {
            get
            {
                return _selected;
            }
            // The owner is notified on every set, even when the value is unchanged.
            set
            {
                _selected = value;
                RaisePropertyChanged(() => Selected);
                _owner.SelectionUpdated();
            }
        }
    }

    /// <summary>
    /// A view model that supports having multiple sub items with an additonal header. Can show expanded with items listed or collapsed when noy necessary, for example when there is only a single option
    /// </summary>
    public class MultipleSelectableItemViewModel : SelectableItemBaseViewModel, ISelectableItemOwner
    {
        /// <summary>
        /// SelectNone leaves the group's own selection unchanged when children change. SelectIfAny
        /// selects the group when at least one child is selected, and SelectIfAll when every child
        /// is selected.
        /// </summary>
        public enum ChildSelectionMode { SelectNone, SelectIfAny, SelectIfAll };

        public MultipleSelectableItemViewModel(ISelectableItemOwner owner, string id, string description, ChildSelectionMode selectionMode = ChildSelectionMode.SelectNone) : base(owner, id, description)
        {
            SelectableItems = new ObservableCollection<SingleSelectableItemViewModel>();
            _selectionMode = selectionMode;
        }
        public MultipleSelectableItemViewModel(ISelectableItemOwner owner, string id, string text, string description, ChildSelectionMode selectionMode = ChildSelectionMode.SelectNone) : base(owner, id, text, description)
        {
            SelectableItems = new ObservableCollection<SingleSelectableItemViewModel>();
            _selectionMode = selectionMode;
        }

        private bool _selected;
        public override bool Selected
        {
            get
            {
                return _selected;
            }
            // The value is pushed to every child, and each child notifies its own owner. The
            // group's stored selection is not written here; it changes only through
            // SelectionUpdated according to the mode.
            set
            {
                foreach (var item in _selectableItems) item.Selected = value;
                RaisePropertyChanged(() => Selected);
                _owner.SelectionUpdated();
            }
        }

        private readonly ChildSelectionMode _selectionMode;
        public void SelectionUpdated()
        {
            switch (_selectionMode)
            {
                case ChildSelectionMode.SelectIfAny:
                    _selected = _selectableItems.Any(item => item.Selected);
                    break;

                case ChildSelectionMode.SelectIfAll:
                    // With no children, All is true, so an empty group in SelectIfAll mode counts
                    // as selected. Any is false in the same case.
                    _selected = _selectableItems.All(item => item.Selected);
                    break;
            }

            RaisePropertyChanged(() => Selected);
            // The change is forwarded to this group's owner after the group updates itself.
            _owner.SelectionUpdated();
        }

        private ObservableCollection<SingleSelectableItemViewModel> _selectableItems = new ObservableCollection<SingleSelectableItemViewModel>();

        public ObservableCollection<SingleSelectableItemViewModel> SelectableItems
        {
            get { return _selectableItems; }
            // The constructors replace the initial collection, so the field initializer's instance
            // is never used.
            private set { _selectableItems = value; RaisePropertyChanged(() => SelectableItems); }
        }
    }
}
