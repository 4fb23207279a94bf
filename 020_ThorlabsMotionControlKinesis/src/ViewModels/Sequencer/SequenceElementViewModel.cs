/*
 * Abstract view model for one node in the sequencer tree, holding an ordered Children collection
 * of further nodes and an owner chain up to the top-level item. Each child is numbered 1-based by
 * UpdateIndexes, which also works out whether that child can step to its previous or next sibling.
 * Selection is kept at two levels: a single SelectedItem, which notifies TopLevel and recomputes
 * the Can* flags, and SelectedItems, which is sorted by Index and checked for being contiguous.
 * Structural edits (insert, remove) renumber the children and bubble up through
 * ChildCollectionChanged, and MarkAsModified likewise climbs the owner chain. Many members read
 * Children without a null check, so it has to be assigned before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Base class for any element in hierarchy which can be displayed in TreeView
    /// </summary>
    public abstract class SequenceElementViewModel : SequenceElementBaseViewModel, ISequenceElementOwner
    {
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// The single child selected under this node, or null; SelectItem, RemoveChild and the
        /// SelectedItems fallback all read or replace it.
        /// </summary>
        private SequenceElementViewModel _selectedItem;
        /// <summary>
        /// The multi-selection ordered by child Index, or null when nothing is selected; the
        /// SelectedItems setter rebuilds it.
        /// </summary>
        private List<SequenceElementViewModel> _selectedItems;
        private readonly ITopLevelSequeneceItem _topLevel;
        private ObservableCollection<SequenceElementViewModel> _children;
        /// <summary>
        /// Depth of this node; CollapseChildren compares it with a target level, and it is passed
        /// on when the child collection changes.
        /// </summary>
        protected LevelTypes _level;
        private int _index;
        private int _indentLevel;
        private string _indexStr;
        private bool _canDoNext;
        private bool _canDoPrev;
        private bool _canRemove;
        private bool _canInsert;
        private bool _canPaste;
        private bool _canEdit;
        private bool _canCopy;
        protected readonly ISequenceElementOwner _sequenceElementOwner;
        protected readonly ISequenceOwner _sequenceOwner;
        private ICommand _getNextElementCommand;
        private ICommand _getPrevElementCommand;
        private ICommand _getUpElementCommand;
        private ICommand _getExpandSequenceCommand;


        public abstract bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition);

        #region construction

        protected SequenceElementViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
        {
            _topLevel = topLevel;
            _sequenceOwner = sequenceOwner;
            _sequenceElementOwner = sequenceElementOwner;

        }
        #endregion

        #region selection support
        public Action<SequenceElementViewModel> UpdateSelectedItemHandler { get; set; }
        /// <summary>
        /// Selecting a node also makes sure one of its own children is selected, expands all
        /// ancestors so the node is visible, and, when topLevel is set and the node is viewable,
        /// tells TopLevel to select it in the tree.
        /// </summary>
        public virtual void SelectItem(bool topLevel)
        {
            IsSelected = true;
            // The first child is chosen only when there are children and the current selection is
            // missing or no longer among them; otherwise the existing child selection is kept.
            if (Children != null && Children.Count > 0 && (SelectedItem == null || !Children.Contains(SelectedItem)))
            {
                SetSelectedItem(Children[0], true);
                UpdateSelectedItem();
            }
            else
            {
                // to update ui
                SelectedItem = SelectedItem; //SelectedItem sets when updating UI
            }
                
            // Auto expand nodes

            var parent = _sequenceElementOwner as SequenceElementViewModel;
            // Walks up through every owner that is a SequenceElementViewModel and stops at the
            // first one that is not, such as the root owner.
            while (parent != null)
            {
                parent.IsExpanded = true;
                parent = parent._sequenceElementOwner as SequenceElementViewModel;
            }
            if (topLevel && CanView)
            {
                TopLevel.SetSelectedTreeItem(this);
            }
        }

        /// <summary>
        /// Returns the 0-based position, -1 for an item that is not a child, and 0 when Children is
        /// null; GetIndex uses the 1-based numbering instead.
        /// </summary>
        public int IndexOf(SequenceElementViewModel item)
        {
            if (Children != null)
                return Children.IndexOf(item);
            return 0;
        }

        #endregion

        public ITopLevelSequeneceItem TopLevel
        {
            get {  return _topLevel; }
        }
        protected ISequenceElementOwner ElementOwner
        {
            get { return _sequenceElementOwner; }
        }
        #region Properties

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public int IndentLevel
        {
            get { return _indentLevel; }
            set
            {
                _indentLevel = value;
                RaisePropertyChanged(() => IndentLevel);
            }
        }

        public string IndexStr
        {
            get { return _indexStr; }
            set
            {
                _indexStr = value;
                RaisePropertyChanged(() => IndexStr);
            }
        }

        /// <summary>
        /// Replacing the collection renumbers the new children straight away, so a null value makes
        /// UpdateIndexes throw.
        /// </summary>
        public ObservableCollection<SequenceElementViewModel> Children {
            get { return _children; }
            set {
                _children = value;
                RaisePropertyChanged(() => Children);
                UpdateIndexes();
            } 
        }

        /// <summary>
        /// Pass updateUI false to change the selection without notifying TopLevel; the Can* flags
        /// are still recomputed through SelectedItemChanged.
        /// </summary>
        public void SetSelectedItem(SequenceElementViewModel selectedItem, bool updateUI)
        {
            _selectedItem = selectedItem;
            RaisePropertyChanged(()=>SelectedItem);
            if (updateUI)
                TopLevel.SelectedItemChanged(this);
            SelectedItemChanged();

        }

        public SequenceElementViewModel SelectedItem
        {
            get
            {
                return _selectedItem;                
            } 
            set
            {
                SetSelectedItem(value, true);
            }
        }

        public SequenceElementViewModel FirstSelectedItem
        {
            // Because _selectedItems is sorted by Index, this is the selected child with the
            // lowest number.
            get { return _selectedItems == null ? null : _selectedItems.First(); }
        }

        /// <summary>
        /// Items that are not SequenceElementViewModel are ignored. An empty or null value falls
        /// back to the single SelectedItem. Selection counts as contiguous when the numbers form an
        /// unbroken run and every item can be manipulated: Index 2,3,4 gives 3 == 1 + (4 - 2), so
        /// it is contiguous, while 2 and 4 give 2 != 3.
        /// </summary>
        public IList SelectedItems
        {
            get { return _selectedItems;}
            set
            {
                _selectedItems = null;
                HasContiguousSelection = false;
                if (value != null && value.Count > 0)
                {
                    SortedList<int, SequenceElementViewModel> sortedSelection = new SortedList<int, SequenceElementViewModel>();
                    foreach (var o in value)
                    {
                        SequenceElementViewModel item = o as SequenceElementViewModel;
                        if (item != null )
                        {
                            // SortedList.Add throws ArgumentException on a duplicate key, so two
                            // selected items with the same Index would fail here.
                            sortedSelection.Add(item.Index, item);
                        }
                    }

                    if (sortedSelection.Count > 0)
                    {
                        var first = sortedSelection.First().Key;
                        var last = sortedSelection.Last().Key;
                        _selectedItems = sortedSelection.Values.ToList();
                        HasContiguousSelection = _selectedItems.Count > 0 && _selectedItems.Count == 1 + (last - first) && _selectedItems.All(item => item.CanManipulate);
                    }
                }
                else if (_selectedItem != null)
                {
                    _selectedItems = new List<SequenceElementViewModel>() { _selectedItem };
                    HasContiguousSelection = _selectedItem.CanManipulate;
                }

                RaisePropertyChanged(() => SelectedItems);
                
                SelectedItemChanged();
            }
        }

        /// <summary>
        /// Default rules for the command flags: paste, copy and remove are off, insert needs any
        /// selection, and edit needs exactly one viewable selected item. FirstSelectedItem being
        /// non-null means SelectedItems is non-null too.
        /// </summary>
        public virtual void SelectedItemChanged()
        {
            bool hasItem = FirstSelectedItem != null;
            CanPaste = false;
            CanCopy = false;
            CanRemove = false;
            CanInsert = hasItem;
            CanEdit = hasItem && SelectedItems.Count == 1 && FirstSelectedItem.CanView;
        }

        #endregion

        public SequenceElementViewModel Parent
        {
            get { return _sequenceElementOwner as SequenceElementViewModel;}
        }

        /// <summary>
        /// Default label is the plain 1-based number, so the third child shows "3".
        /// </summary>
        protected virtual string GetIndexString(int index)
        {
            return string.Format("{0}", index);
        }

        protected virtual int GetIndentLevel(int index)
        {
            return 0;
        }

        /// <summary>
        /// Numbers the non-null children from 1 in collection order; null entries are skipped and
        /// use up no number. Neighbour checks read Children by the new Index, so Children[Index -
        /// 2] is the previous item and Children[Index] the next. With three children, item 1 has
        /// CanDoPrev false and CanDoNext = Children[1].CanView, and item 3 has CanDoNext false
        /// because 3 &lt; 3 fails.
        /// </summary>
        protected void UpdateIndexes()
        {
            int index = 1;
            var count = Children.Count;
            foreach (var item in Children)
            {
                if (item != null)
                {
                    item.IndexStr = GetIndexString(index);
                    item.IndentLevel = GetIndentLevel(index);
                    item.Index = index;
                    index++;
                    item.CanDoPrev = item.Index > 1 && Children[item.Index - 2].CanView;
                    item.CanDoNext = item.Index < count && Children[item.Index].CanView;
                }
            }
        }

        /// <summary>
        /// Renumbers this node's children, then passes the same level to each owner in turn up to
        /// the root.
        /// </summary>
        public virtual void ChildCollectionChanged(LevelTypes level)
        {
            UpdateIndexes();
            if (_sequenceElementOwner != null)
            {
                _sequenceElementOwner.ChildCollectionChanged(level);
            }
        }

        #region collapse/expand commands

        public ICommand ClickNextElementCommand
        {
            get { return _getNextElementCommand ?? (_getNextElementCommand = new RelayCommand(NextElementCommand)); }
        }
        public ICommand ClickPrevElementCommand
        {
            get { return _getPrevElementCommand ?? (_getPrevElementCommand = new RelayCommand(PrevElementCommand)); }
        }
        public ICommand ClickUpElementCommand
        {
            get { return _getUpElementCommand ?? (_getUpElementCommand = new RelayCommand(UpElementCommand)); }
        }

        public ICommand ClickCollapseSequenceCommand
        {
            get { return _getExpandSequenceCommand ?? (_getExpandSequenceCommand = new RelayCommand<String>(CollapseSequence)); }
        }

        /// <summary>
        /// Maps the command parameter to a target level and collapse mode; any other string does
        /// nothing.
        /// </summary>
        private void CollapseSequence(string param)
        {
            switch (param)
            {
                
                case "All_Events":
                    CollapseChildren(LevelTypes.Sequence, true, false);
                    break;
                case "All_Devices":
                    CollapseChildren(LevelTypes.Event, true, false);
                    break;
                case "Event":
                    CollapseChildren(LevelTypes.Event, true, true);
                    break;
                case "Device":
                    CollapseChildren(LevelTypes.Device, true, true);
                    break;      
            }
        }

        /// <summary>
        /// When searching upwards, the call is handed to the owner while this node's level compares
        /// greater than the target, so it starts at the nearest ancestor at or above that level.
        /// That node collapses itself only if collapseSelectedLevel is set, and every descendant is
        /// always collapsed. For example, "Event" sent from a device node climbs to its event and
        /// collapses it and everything under it, while "All_Events" leaves the sequence node open
        /// and collapses all nodes below it.
        /// </summary>
        public void CollapseChildren(LevelTypes level, bool searchUpwards, bool collapseSelectedLevel)
        {
            if (searchUpwards)
            {
                if (_level > level)
                {
                    _sequenceElementOwner.CollapseChildren(level, searchUpwards, collapseSelectedLevel);
                    return;
                }
            }

            if (collapseSelectedLevel)
            {
                IsExpanded = false;
            }

            if (Children != null)
            {
                foreach (var child in Children)
                {
                    child.CollapseChildren(level, false, true);
                }
            }

        }
        #endregion
     
        /// <summary>
        /// Overridable gate used by removal and by the contiguous-selection check; a node returning
        /// false cannot be removed through RemoveChild.
        /// </summary>
        public virtual bool CanManipulate
        {
            get {  return true; }
        }

        /// <summary>
        /// Overridable gate used for sibling navigation flags, CanEdit and top-level tree selection
        /// in SelectItem.
        /// </summary>
        public virtual bool CanView
        {
            get { return true; }
        }
        public bool CanDoNext
        {
            get { return _canDoNext; }
            set
            {
                _canDoNext = value;
                RaisePropertyChanged(() => CanDoNext);
            }
        }

        public bool CanDoPrev
        {
            get { return _canDoPrev; }
            set
            {
                _canDoPrev = value;
                RaisePropertyChanged(() => CanDoPrev);
            }
        }

        public bool CanRemove
        {
            get { return _canRemove; }
            set
            {
                _canRemove = value;
                RaisePropertyChanged(() => CanRemove);
            }
        }

        public bool CanInsert
        {
            get { return _canInsert; }
            set
            {
                _canInsert = value;
                RaisePropertyChanged(() => CanInsert);
            }
        }

        public bool CanPaste
        {
            get { return _canPaste; }
            set
            {
                _canPaste = value;
                RaisePropertyChanged(() => CanPaste);
            }
        }

        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                _canEdit = value;
                RaisePropertyChanged(() => CanEdit);
            }
        }

        /// <summary>
        /// Set by the SelectedItems setter; derived classes can read it to decide whether a block
        /// operation applies.
        /// </summary>
        protected bool HasContiguousSelection { get; set; }

        public bool CanCopy
        {
            get { return _canCopy; }
            set
            {
                _canCopy = value;
                RaisePropertyChanged(() => CanCopy);
            }
        }

        #region command related code

        /// <summary>
        /// Index is 1-based while SetMasterIndex takes a 0-based position, so Index + 1 - 1 is the
        /// next sibling: from Index 3 it asks for position 3, the fourth child.
        /// </summary>
        void NextElementCommand()
        {
            if (_sequenceElementOwner != null && CanDoNext)
            {
                _sequenceElementOwner.SetMasterIndex(Index + 1 -1, true);
            }
        }

        /// <summary>
        /// Index - 1 - 1 turns the 1-based number into the previous sibling's 0-based position:
        /// from Index 3 it asks for position 1, the second child.
        /// </summary>
        void PrevElementCommand()
        {
            if (_sequenceElementOwner != null && CanDoPrev)
            {
                _sequenceElementOwner.SetMasterIndex(Index - 1-1, true);
            }
        }

        /// <summary>
        /// Moving up selects the owner node, which in turn selects or keeps one of its children.
        /// </summary>
        void UpElementCommand()
        {
            if (_sequenceElementOwner != null)
            {
                _sequenceElementOwner.SelectItem(true);
            }
        }
        #endregion

        #region SequencerControlInterface support
        /// <summary>
        /// Default reports that no change was made; derived nodes can override this.
        /// </summary>
        public virtual bool ProcessDeviceSettingsChanges(DeviceReference deviceReference)
        {
            return false;
        }

        public virtual void BuildDeviceTable(List<DeviceDefinition> deviceDefinitions)
        {

        }
   
        /// <summary>
        /// Clears the flag on this node, then on every non-null descendant, recursively.
        /// </summary>
        public override void ClearModifiedFlag()
        {
            base.ClearModifiedFlag();
            if (Children != null)
            {
                foreach (var child in Children)
                {
                    if (child != null)
                    {
                        child.ClearModifiedFlag();
                    }
                }
            }
        }

        /// <summary>
        /// After its own marking, a node is flagged ChildInvalid if any direct child is invalid,
        /// and the change is passed up as ChildModified while keeping the original origin, so each
        /// ancestor re-checks its own children.
        /// </summary>
        public override void MarkAsModified(SequenceElementBaseViewModel origin, SequenceElementBaseViewModel.ModifiedType modifiedType)
        {
            base.MarkAsModified(origin, modifiedType);
            if (Children != null)
            {
                if (Children.Any(item => item.IsInvalid))
                {
                    MarkAsInvalid(InvalidType.ChildInvalid, false);
                }
            }
            
           
            if (_sequenceElementOwner != null)
            {
                _sequenceElementOwner.MarkAsModified(origin, SequenceElementBaseViewModel.ModifiedType.ChildModified);
            }
        }

        #endregion


        /// <summary>
        /// Small bindable object that holds an open/closed flag for a drop-down and keeps a
        /// reference to the owner it was created for.
        /// </summary>
        public class DropDownHelper : ObservableObject
        {
            #region Fields

            private bool _isOpen;
           
            private readonly ISequenceElementOwner _owner;
            #endregion Fields
           
            #region Constructors

            public DropDownHelper(ISequenceElementOwner owner)
            {
                _owner = owner;
            }


            #endregion Constructors

            #region Public Properties

            public bool IsOpen
            {
                get { return _isOpen; }
                set
                {
                    _isOpen = value;                    
                    RaisePropertyChanged( () => IsOpen);
                }
            }
          
            #endregion Public Properties       

           
        }



     
        /// <summary>
        /// 1-based position that matches the Index numbering; 0 means the item is not a child.
        /// </summary>
        public int GetIndex(SequenceElementViewModel item)
        {
            var index = Children.IndexOf(item);
            if (index >= 0)
            {
                return index + 1;                
            }
            return 0;
        }

        /// <summary>
        /// Selects a child by 0-based position, clamped to the collection: a negative index picks
        /// the first child, and an index at or past the end picks the last, so with five children
        /// index 7 selects the fifth. With no children the node selects itself.
        /// </summary>
        public virtual void SetMasterIndex(int index, bool topLevel)
        {
            if (Children.Count == 0)
            {
                SelectItem(topLevel);
            }
            else
            {
                if (index < Children.Count)
                {
                    if (index >= 0)                   
                        Children[index].SelectItem(topLevel);
                    else
                        Children.First().SelectItem(topLevel);

                }
                else
                {
                    Children.Last().SelectItem(topLevel);
                }
            }
        }


        /// <summary>
        /// Positions that are out of range, or children that cannot be manipulated, leave the
        /// collection untouched. After removal, the child that moved into the same position is
        /// selected, or the new last one: removing position 2 of three gives Math.Min(2, 1) = 1. An
        /// emptied collection selects null.
        /// </summary>
        protected void RemoveChild(int index, bool update = true)
        {
            if (index < 0 || index >= Children.Count || !Children[index].CanManipulate)
                return;

            Children.RemoveAt(index);

            index = Math.Min(index, Children.Count - 1);
            SetSelectedItem(index >= 0 ? Children[index] : null, true);
            UpdateSelectedItem();
            
            if (update)
            {
                ChildCollectionChanged(_level);                
            }          
        }

        /// <summary>
        /// Removes at the same position repeatedly so that following items shift into it. If the
        /// child at that position cannot be manipulated, the remaining iterations remove nothing.
        /// Selection afterwards follows the same clamping as the single-item overload.
        /// </summary>
        protected void RemoveChild(int index, int count, bool update = true)
        {
            if (index < 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                if (index < Children.Count && Children[index].CanManipulate)
                    Children.RemoveAt(index);                
            }

            index = Math.Min(index, Children.Count - 1);
            SetSelectedItem(index >= 0 ? Children[index] : null, true);
            UpdateSelectedItem();

            if (update)
            {
                ChildCollectionChanged(_level);
            }
        }

        /// <summary>
        /// A null or out-of-range index appends at the end. With update false, neither renumbering
        /// nor the selection handler runs, so Index and IndexStr stay stale until
        /// ChildCollectionChanged is called.
        /// </summary>
        protected virtual void InsertChild(Int32? index, SequenceElementViewModel item, bool update = true)
        {
            if (index != null && index.Value >= 0 && index.Value <= Children.Count)
                Children.Insert(index.Value, item);
            else
                Children.Add(item);
            
            if (update) 
            {
                ChildCollectionChanged(_level);
                UpdateSelectedItem();
            }
        }
         
        /// <summary>
        /// Forwards the current selection to whatever handler was attached; nothing happens when
        /// none is set.
        /// </summary>
        protected void UpdateSelectedItem()
        {
            if (UpdateSelectedItemHandler != null)
                UpdateSelectedItemHandler(SelectedItem);
        }


        /// <summary>
        /// Does nothing at this level; a derived class supplies the behaviour if it needs it, as
        /// with the cut, copy and paste commands below.
        /// </summary>
        public virtual void RemoveSelected()
        {

        }

        public virtual void CutCmd()
        {
            
        }

        public virtual void CopyCmd()
        {
            
        }

        public virtual void PasteCmd()
        {
            
        }

    }
}
