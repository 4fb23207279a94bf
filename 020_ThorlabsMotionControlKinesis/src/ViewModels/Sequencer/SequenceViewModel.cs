/*
 * Presents a sequencer Sequence as an editable tree. Each model event becomes a child view model
 * built by a per-type factory, an end element closes the children, and a header item is placed in
 * front to form the flat SequenceEventsCollection. Insert, remove, cut, copy and paste edit the
 * model's SequenceEventCollection and Children at the same index, so the two stay aligned position
 * for position. Removals and other changes report through MarkAsModified, which rebuilds the
 * sequence structure and recomputes the step counts and the estimated run duration. Name tag
 * events are indexed in a NameTagCollection that is rebuilt when Children changes; repeat events
 * refer to name tags by tag, with "End" as the reserved tag.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Model.Sequencer;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.Tools.WPF;

    /// <summary>
    /// Root of the sequencer tree. It owns the Sequence model, and its Children mirror
    /// SequenceEventCollection in order with one end element added after the last event, so
    /// Children.Count is the event count plus one.
    /// </summary>
    public sealed class SequenceViewModel : SequenceElementViewModel, ISequenceViewModel
    {
        #region Fields
        /// <summary>
        /// Model being edited. SetSequence replaces it and moves the DevicesUpdated subscription to
        /// the new model.
        /// </summary>
        private Sequence _sequence;

        private string _estimatedRunDuration;

        private int _stepCount;

        /// <summary>
        /// TotalStepCountError compares this against 10,000,000.
        /// </summary>
        private long _totalStepCount;

        private int _deviceCount;

        private bool _isTopLevelSelected;

        private string _sequencePath;

        private string _sequenceName;

        private DropDownHelper _deviceAction1DropDown;

        private DropDownHelper _deviceAction2DropDown;

        /// <summary>
        /// Each command object is created on first access and then cached, so the view gets the
        /// same instance every time.
        /// </summary>
        private ICommand _getInsertEventCommand;
        private ICommand _getRemoveEventCommand;
        private ICommand _getGotoEventCommand;
        private ICommand _getCutCommand;
        private ICommand _getCopyCommand;
        private ICommand _getPasteCommand;

        /// <summary>
        /// CreateViewModels replaces these with fresh instances each time it runs.
        /// </summary>
        private RepeatRunOptionsViewModel _repeatRunOptions;
        private SequenceLogParametersViewModel _runLogOptions;

        /// <summary>
        /// Maps name tag events to their positions in Children. RebuildNameTagCollection rebuilds
        /// it after every change to Children, so the stored indices follow insertions and removals.
        /// </summary>
        private readonly NameTagCollection _nameTagCollection = new NameTagCollection();

        /// <summary>
        /// Repeat view models whose tag was reset to End during a cut, each with the tag it had
        /// when recorded. PasteCmd uses the keys to point them at a pasted name tag and then clears
        /// the record.
        /// </summary>
        private readonly Dictionary<SequenceRepeatEventViewModel, string> _replacedNamesDictionary =
            new Dictionary<SequenceRepeatEventViewModel, string>();

        /// <summary>
        /// Per-event-type view model builders. Lookup uses the exact runtime type, so a type
        /// without its own entry gets no view model.
        /// </summary>
        private readonly Dictionary<Type, Func<SequenceEventBase, ISequenceOwner, ISequenceElementOwner, SequenceElementViewModel>> _factories = 
                new Dictionary<Type, Func<SequenceEventBase, ISequenceOwner, ISequenceElementOwner, SequenceElementViewModel>>();

        #endregion

        /// <summary>
        /// Re-raised from the model's device list, keeping the original sender.
        /// </summary>
        public event EventHandler DevicesUpdated;

        /// <summary>
        /// Backing store for SequenceEventsCollection: the header item at position 0, followed by
        /// the Children.
        /// </summary>
        private ObservableCollection<SequenceElementViewModel> _treeViewCollection;
        /// <summary>
        /// Header item at index 0 of SequenceEventsCollection. CreateViewModels recreates it, and
        /// it is reused when Children changes.
        /// </summary>
        private SequenceHeaderViewModel _sequenceHeaderViewItem;

        #region Constructors
        /// <summary>
        /// Starts from a new empty Sequence and expands the node. The factories must be registered
        /// before CreateViewModels runs, because it uses them to build the children.
        /// </summary>
        public SequenceViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _factories.Add(typeof(SequenceEvent), (sequenceEvent, owner, elementOwner) => new SequenceEventViewModel(sequenceEvent as SequenceEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceWaitEvent), (sequenceEvent, owner, elementOwner) => new SequenceWaitEventViewModel(sequenceEvent as SequenceWaitEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceRepeatEvent), (sequenceEvent, owner, elementOwner) => new SequenceRepeatEventViewModel(sequenceEvent as SequenceRepeatEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceNameTagEvent), (sequenceEvent, owner, elementOwner) => new SequenceNameTagEventViewModel(sequenceEvent as SequenceNameTagEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequencePauseEvent), (sequenceEvent, owner, elementOwner) => new SequencePauseEventViewModel(sequenceEvent as SequencePauseEvent, owner, elementOwner, this.TopLevel));

            _sequence = new Sequence();
            _sequence.Devices.DevicesUpdated += Devices_DevicesUpdated;
            CreateViewModels();
            IsExpanded = true;
            _level = LevelTypes.Sequence;
        }

        /// <summary>
        /// Wraps an existing Sequence. Unlike the other constructor, it does not set IsExpanded
        /// here.
        /// </summary>
        public SequenceViewModel(Sequence sequence, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _factories.Add(typeof(SequenceEvent), (sequenceEvent, owner, elementOwner) => new SequenceEventViewModel(sequenceEvent as SequenceEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceWaitEvent), (sequenceEvent, owner, elementOwner) => new SequenceWaitEventViewModel(sequenceEvent as SequenceWaitEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceRepeatEvent), (sequenceEvent, owner, elementOwner) => new SequenceRepeatEventViewModel(sequenceEvent as SequenceRepeatEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequenceNameTagEvent), (sequenceEvent, owner, elementOwner) => new SequenceNameTagEventViewModel(sequenceEvent as SequenceNameTagEvent, owner, elementOwner, this.TopLevel));
            _factories.Add(typeof(SequencePauseEvent), (sequenceEvent, owner, elementOwner) => new SequencePauseEventViewModel(sequenceEvent as SequencePauseEvent, owner, elementOwner, this.TopLevel));

            _sequence = sequence;
            _sequence.Devices.DevicesUpdated += Devices_DevicesUpdated;
            CreateViewModels();
            _level = LevelTypes.Sequence;
        }

        private void Devices_DevicesUpdated(object sender, EventArgs e)
        {
            if (DevicesUpdated != null)
            {
                DevicesUpdated(sender, e);
            }
        }

        /// <summary>
        /// Swaps in another model. It unhooks device updates from the old model, hooks the new one,
        /// then rebuilds all child view models and refreshes DeviceCount.
        /// </summary>
        public void SetSequence(Sequence sequence)
        {
            if (_sequence != null)
            {
                _sequence.Devices.DevicesUpdated -= Devices_DevicesUpdated;
            }

            _sequence = sequence;

            if (_sequence != null)
            {
                _sequence.Devices.DevicesUpdated += Devices_DevicesUpdated;
            }

            CreateViewModels();
            DeviceCount = _sequence.Devices.Count;
        }

        /// <summary>
        /// Builds the view model for one model event through _factories. It returns null for an
        /// unregistered type or when the factory throws, and logs the failure under the sequencer
        /// UI group.
        /// </summary>
        private SequenceElementViewModel EventViewModelFactory(SequenceEventBase item)
        {
            try
            {
                Type t = item.GetType();
                if (_factories.ContainsKey(t))
                {
                    return _factories[t](item, _sequenceOwner, this);
                }
            }
            catch (Exception)
            {
                EventLogManager.DefaultLogger.RecordError(
                                    Logging.EventGroupId(EventGroupTypes.SequencerUi),
                                    "Sequencer Error",
                                    "Failed to connect Sequence Event");
            }

            return null;
        }

        /// <summary>
        /// Rebuilds everything derived from _sequence: Children, the header-prefixed flat
        /// collection, the selection, the name tag index, the counts, the duration, and the run and
        /// log option view models. The CollectionChanged handler is attached after Children is
        /// replaced, so it binds to the new collection.
        /// </summary>
        private void CreateViewModels()
        {
            List<SequenceElementViewModel> children = _sequence.SequenceEventCollection.AsEnumerable().Select(EventViewModelFactory).ToList();
            children.Add(new SequenceEndEventViewModel(_sequenceOwner, this, TopLevel));

            Children = new ObservableCollection<SequenceElementViewModel>(children);

            SequenceEventsCollection = new ObservableCollection<SequenceElementViewModel>(Children);
            _sequenceHeaderViewItem = new SequenceHeaderViewModel(_sequenceOwner, this, TopLevel);
            SequenceEventsCollection.Insert(0, _sequenceHeaderViewItem);

            // Children always holds the end element, so with no events the end element is
            // selected.
            SetSelectedItem(Children.FirstOrDefault(), false);

            // Clears the modified flag so a freshly built sequence reads as unmodified.
            ClearModifiedFlag();
            PropertyChanged += _masterTreeViewItem_PropertyChanged;
            Children.CollectionChanged += Children_CollectionChanged;

            // The header, not this node, is shown as the selected tree item.
            TopLevel.SetSelectedTreeItem(_sequenceHeaderViewItem);

            RebuildNameTagCollection();

            // ReEvaluateTree yields the TimeSpan that EstimatedTimeString turns into text.
            // StepCount and TotalStepCount then read from SequenceTree.
            EstimatedRunDuration = EstimatedTimeString(_sequence.ReEvaluateTree());
            StepCount = _sequence.SequenceTree.ElementCount;
            TotalStepCount = Sequence.SequenceTree.TotalCount;

            RepeatRunOptions = new RepeatRunOptionsViewModel(Sequence.DefaultRunOptions.RepeatOptions, this, true);
            RunLogOptions = new SequenceLogParametersViewModel(Sequence.LogParameters, this);
        }

        /// <summary>
        /// Any change to Children shifts positions. The flat collection is therefore rebuilt with
        /// the header in front, and the name tag indices are recomputed.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SequenceEventsCollection = new ObservableCollection<SequenceElementViewModel>(Children);
            SequenceEventsCollection.Insert(0, _sequenceHeaderViewItem);

            RebuildNameTagCollection();
        }

        /// <summary>
        /// Forwards every property change of this view model to the header, so views bound to the
        /// header refresh as well.
        /// </summary>
        private void _masterTreeViewItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _sequenceHeaderViewItem.DoPropertyChanged(e.PropertyName);
        }

        #endregion

        #region Public Properties
        public string SequencePath
        {
            get
            {
                return _sequencePath;
            }
            set
            {
                _sequencePath = value;
                RaisePropertyChanged(() => SequencePath);
            }
        }

        public string SequenceName
        {
            get
            {
                return _sequenceName;
            }
            set
            {
                _sequenceName = value;
                RaisePropertyChanged(() => SequenceName);
            }
        }

        /// <summary>
        /// The collection is replaced as a whole rather than edited in place, and each replacement
        /// raises PropertyChanged.
        /// </summary>
        public ObservableCollection<SequenceElementViewModel> SequenceEventsCollection
        {
            get
            {
                return _treeViewCollection;
            }
            set
            {
                _treeViewCollection = value;
                RaisePropertyChanged(() => SequenceEventsCollection);
            }
        }

        public bool IsTopLevelSelected
        {
            get
            {
                return _isTopLevelSelected;
            }
            set
            {
                _isTopLevelSelected = value;
                RaisePropertyChanged(() => IsTopLevelSelected);
            }
        }

        /// <summary>
        /// Selecting the sequence node selects its header instead and deselects this node.
        /// </summary>
        public override void SelectItem(bool topLevel)
        {
            IsSelected = false;
            TopLevel.SetSelectedTreeItem(_sequenceHeaderViewItem);
        }
        /// <summary>
        /// Paste needs an insert position and clipboard data. Copy and remove need a contiguous
        /// selection, because removal deletes a single index range.
        /// </summary>
        public override void SelectedItemChanged()
        {
            base.SelectedItemChanged();
            CanPaste = CanInsert && SequenceClipboard.Instance().CanPaste;
            CanCopy = HasContiguousSelection;
            CanRemove = HasContiguousSelection;
        }


        /// <summary>
        /// Created on first access, with this view model as owner.
        /// </summary>
        public DropDownHelper DeviceAction1DropDown
        {
            get
            {
                return _deviceAction1DropDown ?? (_deviceAction1DropDown = new DropDownHelper(this));
            }
        }

        public DropDownHelper DeviceAction2DropDown
        {
            get
            {
                return _deviceAction2DropDown ?? (_deviceAction2DropDown = new DropDownHelper(this));
            }
        }

        #region Commands
        /// <summary>
        /// The command parameter is a string naming the event kind to insert; see
        /// InsertEventCommand.
        /// </summary>
        public ICommand ClickInsertEventCommand
        {
            get
            {
                return _getInsertEventCommand ?? (_getInsertEventCommand = new RelayCommand<string>(InsertEventCommand));
            }
        }

        public ICommand ClickRemoveEventCommand
        {
            get
            {
                return _getRemoveEventCommand ?? (_getRemoveEventCommand = new RelayCommand(RemoveSelected));
            }
        }

        public ICommand ClickGotoEventCommand
        {
            get
            {
                return _getGotoEventCommand ?? (_getGotoEventCommand = new RelayCommand(GotoEventCommand));
            }
        }

        public ICommand ClickCutEventCommand
        {
            get { return _getCutCommand ?? (_getCutCommand = new RelayCommand(CutCmd)); }
        }

        public ICommand ClickCopyEventCommand
        {
            get { return _getCopyCommand ?? (_getCopyCommand = new RelayCommand(CopyCmd)); }
        }

        public ICommand ClickPasteEventCommand
        {
            get { return _getPasteCommand ?? (_getPasteCommand = new RelayCommand(PasteCmd)); }
        }


        #endregion

        #endregion

        #region Insert and Remove

        /// <summary>
        /// Inserts a model event and its view model at the same index. The index is clamped to the
        /// event count, and a negative index means append, so inserts land before the end element:
        /// with 3 events, both 7 and -1 give 3. With update set, selection moves to Children[index
        /// + 1], the item that was at the insertion point, and the structure is rebuilt. PasteCmd
        /// takes update from IsLast.
        /// </summary>
        private SequenceElementViewModel AddEvent(SequenceEventBase sequenceEvent, int index, bool update = true)
        {
            if (sequenceEvent == null)
            {
                return null;
            }

            SequenceElementViewModel vm = EventViewModelFactory(sequenceEvent);

            index = Math.Min(index, _sequence.SequenceEventCollection.Count);
            if (index < 0)
            {
                index = _sequence.SequenceEventCollection.Count;
            }
            _sequence.SequenceEventCollection.Insert(index, sequenceEvent);
            vm.MarkAsModified(this, ModifiedType.ElementAdded);
            // InsertChild gets the same index as the model insert, which keeps Children aligned
            // with SequenceEventCollection.
            InsertChild(index, vm, update);

            if (update)
            {
                SetSelectedItem(Children[index + 1], true);
                
                // The index has changed by now
                _sequence.BuildSequenceStructure();
            }
            return vm;
        }
        /// <summary>
        /// Inserts a new event of the named kind before the first selected item. An unmatched
        /// parameter inserts nothing. With no selection, IndexOf gives -1, which AddEvent turns
        /// into an append.
        /// </summary>
        private void InsertEventCommand(string parameter)
        {
            DeviceAction2DropDown.IsOpen = false;

            int index = Children.IndexOf(FirstSelectedItem);
            switch (parameter)
            {
                case "Device":
                    AddEvent(new SequenceEvent(), index, true);
                    break;
                case "Wait":
                    AddEvent(new SequenceWaitEvent(), index, true);
                    break;
                case "Repeat":
                    AddEvent(new SequenceRepeatEvent(), index, true);
                    break;
                case "Nametag":
                    AddEvent(new SequenceNameTagEvent(), index, true);
                    break;
                case "Pause":
                    AddEvent(new SequencePauseEvent(), index, true);
                    break;
            }
        }

        /// <summary>
        /// Deletes the contiguous selection from both the model and Children. The range check keeps
        /// the end element out: with 4 events, a selection starting at 3 with count 2 gives 5 &gt;
        /// 4, so nothing is removed. With cut false, removing a name tag that repeats still use
        /// prompts the user; with cut true there is no prompt, and the affected repeats are
        /// recorded for a later paste.
        /// </summary>
        private void RemoveEventCommand(bool cut)
        {
            if (CanRemove && FirstSelectedItem.CanManipulate)
            {
                int firstIndex = Children.IndexOf(FirstSelectedItem);
                int count = SelectedItems.Count;
                if (firstIndex >= 0 && firstIndex + count <= _sequence.SequenceEventCollection.Count)
                {
                    // This gathers the name tags of the repeat events outside the selection. Only tags in this
                    // list are redirected when their name tag step is removed.
                    var remainingRepeatTags =
                        _sequence.SequenceEventCollection.OfType<SequenceRepeatEvent>()
                            .Where(item => !SelectedItems.OfType<SequenceEventBaseViewModel>().Any(vm => vm.SequenceEvent == item))
                            .Select(item => item.NameTag)
                            .ToList();

                    // Any stops at the first name tag whose check returns true, meaning the user
                    // declined, and the whole removal is abandoned.
                    if (SelectedItems.OfType<SequenceNameTagEventViewModel>().Any(vm => RemoveNameTagConnection(remainingRepeatTags, vm, cut)))
                    {
                        return;
                    }

                    // The model and the view models are removed over the same range.
                    // MarkAsModified then rebuilds the indexes and counts.
                    _sequence.SequenceEventCollection.RemoveRange(firstIndex, count);
                    RemoveChild(firstIndex, count, true);
                    _sequence.BuildSequenceStructure();
                    MarkAsModified(this, ModifiedType.ElementRemoved);
                }
            }
        }

        /// <summary>
        /// Navigates to the first selected item at top level, but only when editing is allowed and
        /// that item can be viewed.
        /// </summary>
        private void GotoEventCommand()
        {
            if (CanEdit && FirstSelectedItem.CanView)
            {
                FirstSelectedItem.SelectItem(true);
            }
        }

        #endregion

        #region Properties
        public Sequence Sequence
        {
            get { return _sequence; }
        }

        /// <summary>
        /// Returns null for an out-of-range index and for children that are not device events, such
        /// as wait, repeat or the end element.
        /// </summary>
        public SequenceEventViewModel this[int index]
        {
            get
            {
                if (index < 0 || index >= Children.Count)
                {
                    return null;
                }
                return (Children[index]) as SequenceEventViewModel;
            }
        }

        /// <summary>
        /// Does nothing while Children is empty.
        /// </summary>
        public override void SetMasterIndex(int index, bool topLevel)
        {
            if (Children.Count == 0)
            {
                return;
            }

            base.SetMasterIndex(index, topLevel);
        }

        public int StepCount
        {
            get { return _stepCount; }
            set { _stepCount = value; RaisePropertyChanged(() => StepCount); }
        }

        public long TotalStepCount
        {
            get { return _totalStepCount; }
            // Also raises TotalStepCountError, whose value is derived from this count.
            set { _totalStepCount = value; RaisePropertyChanged(() => TotalStepCount); RaisePropertyChanged(() => TotalStepCountError); }
        }

        /// <summary>
        /// True at 10,000,000 or more counted steps.
        /// </summary>
        public bool TotalStepCountError
        {
            get { return _totalStepCount >= 10000000; }
        }

        /// <summary>
        /// Reads the live tree total, unlike TotalStepCount, which holds the last stored value.
        /// </summary>
        public long TotalStepCountx
        {
            get { return _sequence.SequenceTree.TotalCount; }
        }

        /// <summary>
        /// Leaves the end element out of the child count.
        /// </summary>
        public int StepCountx
        {
            get { return Children.Count - 1; }
        }

        public string EstimatedRunDuration
        {
            get { return _estimatedRunDuration; }
            set { _estimatedRunDuration = value; RaisePropertyChanged(() => EstimatedRunDuration); }
        }

        public int DeviceCount
        {
            get { return _deviceCount; }
            set { _deviceCount = value; RaisePropertyChanged(() => DeviceCount); }
        }

        /// <summary>
        /// Builds a coarse duration text. From 49 whole hours on, hours become whole days: 50 h
        /// gives "&gt; 2 Days". Exactly one whole hour gives "&gt; 1 hour", and 2 to 48 give "&gt;
        /// N hours". Under an hour, minutes are rounded down to a multiple of 5: 14 min gives "&gt;
        /// 10 mins", while 1 to 4 min round to 0 and give "&gt; 1 min". Under a minute gives "&lt;
        /// 1 min".
        /// </summary>
        private string EstimatedTimeString(TimeSpan timeSpan)
        {
            int hours = (int)timeSpan.TotalHours;
            if (hours > 0)
            {
                if (hours >= 49)
                {
                    return "> " + (hours / 24) + " Days";
                }

                if (hours <= 1)
                {
                    return "> 1 hour";
                }
                return "> " + hours + (" hours");
            }

            int mins = (int)timeSpan.TotalMinutes;
            if (mins > 0)
            {
                mins = (mins / 5) * 5;

                if (mins <= 0)
                {
                    return "> 1 min";
                }

                return "> " + mins + " mins";
            }

            return "< 1 min";
        }

        /// <summary>
        /// Shows the plain number until SequenceTree exists. The tree itself is indexed one lower
        /// than the index passed in.
        /// </summary>
        protected override string GetIndexString(int index)
        {
            return _sequence.SequenceTree == null ? String.Format("{0}", index) : _sequence.SequenceTree.IndexDisplays(index - 1);
        }

        /// <summary>
        /// The indent is 0 until SequenceTree exists, and the tree is indexed one lower, as in
        /// GetIndexString.
        /// </summary>
        protected override int GetIndentLevel(int index)
        {
            return _sequence.SequenceTree == null ? 0 : _sequence.SequenceTree.IndexIndent(index - 1);
        }

        #endregion

        #region Modified

        /// <summary>
        /// Hides the base method and also raises IsModified, so bindings see the flag change.
        /// </summary>
        public void MarkAsModified()
        {
            base.MarkAsModified();
            RaisePropertyChanged(() => IsModified);
        }

        /// <summary>
        /// Changes whose origin is this sequence or a repeat event rebuild the sequence structure
        /// and renumber the items. Changes from a device event refresh DeviceCount. The duration
        /// and both step counts are recomputed for every origin.
        /// </summary>
        public override void MarkAsModified(SequenceElementBaseViewModel origin, SequenceElementBaseViewModel.ModifiedType modifiedType)
        {
            base.MarkAsModified(origin, modifiedType);

            if (origin is SequenceViewModel || origin is SequenceRepeatEventViewModel)
            {
                _sequence.BuildSequenceStructure();
                UpdateIndexes();
            }
            else if (origin is SequenceEventViewModel)
            {
                DeviceCount = _sequence.Devices.Count;
            }

            EstimatedRunDuration = EstimatedTimeString(_sequence.ReEvaluateTree());
            StepCount = _sequence.SequenceTree.ElementCount;
            TotalStepCount = Sequence.SequenceTree.TotalCount;
        }

        #endregion

        /// <summary>
        /// Passes this node's own level to the base. When that level compares at or below Event,
        /// the children's device definitions are collected and the device list is synced:
        /// references not yet held are added, and held devices that no child reports are removed.
        /// </summary>
        public override void ChildCollectionChanged(LevelTypes level)
        {
            base.ChildCollectionChanged(_level);

            if (_level <= LevelTypes.Event)
            {
                List<DeviceDefinition> deviceDefinitions = new List<DeviceDefinition>();
                BuildDeviceTable(deviceDefinitions);
                var toadd =
                    deviceDefinitions.Where(
                        item2 => !_sequence.Devices.Contains(item2.DeviceReference)).ToList();
                var toremove =_sequence.Devices.AllDevicesBut(deviceDefinitions.Select(item1 => item1.DeviceReference)).Values.ToList();
                _sequence.Devices.UpdateDevices(toadd, toremove);
            }
        }
 
        /// <summary>
        /// Uses |= rather than a short-circuit, so every child processes the change. Returns true
        /// if any child did.
        /// </summary>
        public override bool ProcessDeviceSettingsChanges(DeviceReference deviceReference)
        {
            bool processed = false;
            foreach(SequenceElementViewModel vm in Children)
            {
                processed |= vm.ProcessDeviceSettingsChanges(deviceReference);
            }

            return processed; 
        }

        /// <summary>
        /// Collects device definitions from every child into the given list. Duplicates are not
        /// filtered here.
        /// </summary>
        public override void BuildDeviceTable(List<DeviceDefinition> deviceDefinitions)
        {
            foreach (SequenceElementViewModel vm in Children)
            {
                vm.BuildDeviceTable(deviceDefinitions);
            }
        }

        public RepeatRunOptionsViewModel RepeatRunOptions
        {
            get
            {
                return _repeatRunOptions;
            }
            set
            {
                _repeatRunOptions = value;
                RaisePropertyChanged(() => RepeatRunOptions);
            }
        }

        public SequenceLogParametersViewModel RunLogOptions
        {
            get
            {
                return _runLogOptions;
            }
            set
            {
                _runLogOptions = value;
                RaisePropertyChanged(() => RunLogOptions);
            }
        }

        /// <summary>
        /// Rebuilds the structure first, then validates each child with a 1-based step number, the
        /// end element included. Modified and invalid states found on children are raised to this
        /// node. Returns true when this node is not invalid.
        /// </summary>
        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            ClearInvalidFlag();
            _sequence.BuildSequenceStructure();
            int order = 1;
            foreach (SequenceElementViewModel s in Children)
            {
                s.ValidateElement(order++, deviceRef, autoCorrect, results, validationDefinition);
            }

            if (Children.Any(item => item.IsModified))
            {
                MarkAsModified(this, SequenceElementBaseViewModel.ModifiedType.ChildModified);
            }

            if (Children.Any(item1 => item1.IsInvalid))
            {
                MarkAsInvalid(SequenceElementBaseViewModel.InvalidType.ChildInvalid, false);
            }

            return !IsInvalid;
        }

        /// <summary>
        /// Only device event children take part; other kinds are skipped.
        /// </summary>
        public void UpdateDeviceUse()
        {
            foreach (SequenceElementViewModel vm in Children)
            {
                (vm as SequenceEventViewModel)?.UpdateDeviceUse();
            }
        }

        public override void RemoveSelected()
        {
            RemoveEventCommand(false);
        }

        /// <summary>
        /// Strips the given devices from every device event and reports whether any event held one.
        /// Events left empty are then optionally removed, the device list is resynced through
        /// ChildCollectionChanged, and DeviceCount is refreshed.
        /// </summary>
        public bool RemoveDevicesFromEvents(IList<DeviceReference> devices, bool removeEmptyEvents = true, bool removeMergeTimes = true)
        {
            bool foundDevice = false;

            foreach (SequenceElementViewModel eventViewModel in Children)
            {
                SequenceEventViewModel eventDeviceViewModel = eventViewModel as SequenceEventViewModel;
                if (eventDeviceViewModel != null)
                {
                    if (eventDeviceViewModel.RemoveDevices(devices))
                    {
                        foundDevice = true;
                    }
                }
            }

            if (removeEmptyEvents)
            {
                RemoveEmptyEvents(removeMergeTimes);
            }
            ChildCollectionChanged(LevelTypes.Event);

            DeviceCount = _sequence.Devices.Count;
            return foundDevice;
        }

        /// <summary>
        /// Removes device events that have no children. i advances only when nothing is removed,
        /// because removal shifts the next child into position i. Children and
        /// SequenceEventCollection share indexes, so RemoveAt(i) hits the matching model event.
        /// Non-device children, including the end element, are kept.
        /// </summary>
        public void RemoveEmptyEvents(bool removeMergeTimes)
        {
            int i = 0;
            while (i < Children.Count)
            {
                SequenceEventViewModel eventDeviceViewModel = Children[i] as SequenceEventViewModel;
                if (eventDeviceViewModel == null || eventDeviceViewModel.Children.Count > 0)
                {
                    i++;
                    continue;
                }

                _sequence.SequenceEventCollection.RemoveAt(i);
                RemoveChild(i, true);
                MarkAsModified(this, SequenceElementBaseViewModel.ModifiedType.ElementRemoved);
            }

            ChildCollectionChanged(LevelTypes.Event);
        }

        /// <summary>
        /// Points every repeat that uses oldTag at newTag and returns how many changed. The name
        /// tag event itself is not touched here.
        /// </summary>
        public int RenameNameTag(string newTag, string oldTag)
        {
            int count = 0;
            foreach (SequenceRepeatEventViewModel vm in Children.OfType<SequenceRepeatEventViewModel>().Where(item => item.NameTag == oldTag))
            {
                vm.NameTag = newTag;
                count++;
            }

            return count;
        }

        /// <summary>
        /// A name tag is valid when it is non-empty, not the reserved "End", and either unused or
        /// registered at this item's own index. A duplicate registered elsewhere fails.
        /// </summary>
        public bool VerifyNameTag(SequenceNameTagEventViewModel nameTagViewModel)
        {
            if (string.IsNullOrEmpty(nameTagViewModel.NameTag) || nameTagViewModel.NameTag == "End")
            {
                return false;
            }

            var result = _nameTagCollection.FindNameTag(nameTagViewModel.NameTag);

            return result < 0 || result == IndexOf(nameTagViewModel);
        }

        /// <summary>
        /// A repeat is valid when its tag is non-empty and either accepted by the name tag
        /// collection for the repeat's index or the reserved "End".
        /// </summary>
        public bool VerifyRepeatStep(SequenceRepeatEventViewModel repeatViewModel)
        {
            if (string.IsNullOrEmpty(repeatViewModel.NameTag))
            {
                return false;
            }

            return _nameTagCollection.VerifyNameTag(IndexOf(repeatViewModel), repeatViewModel.NameTag) || repeatViewModel.NameTag == "End";
        }

        /// <summary>
        /// True when there are no repeats.
        /// </summary>
        public bool VerifyRepeatSteps()
        {
            return Children.OfType<SequenceRepeatEventViewModel>().All(VerifyRepeatStep);
        }

        /// <summary>
        /// Applies the same uniqueness rule as VerifyNameTag to any index and name, without the
        /// empty and "End" checks.
        /// </summary>
        public bool IsValidNameTag(int index, string name)
        {
            var result = _nameTagCollection.FindNameTag(name);
            return result < 0 || result == index;
        }

        /// <summary>
        /// Clears the index and re-registers every name tag child at its current position. It must
        /// run after Children changes, as Children_CollectionChanged ensures.
        /// </summary>
        public void RebuildNameTagCollection()
        {
            _nameTagCollection.Clear();
            foreach (SequenceNameTagEventViewModel item in Children.Select(sequenceEventBase => sequenceEventBase as SequenceNameTagEventViewModel))
            {
                if (item != null)
                {
                    _nameTagCollection.AddNameTag(IndexOf(item), item.NameTag);
                }
            }
        }

        /// <summary>
        /// Returns the dictionary the name tag collection gives for this index. PasteCmd checks
        /// pasted repeat tags against its values.
        /// </summary>
        public Dictionary<int, string> NameTagCollection(int index)
        {
            return _nameTagCollection.GetNameCollection(index);
        }

        /// <summary>
        /// Replaces the record of cut repeats with the given ones and their current tags. Passing
        /// null just clears it.
        /// </summary>
        private void StoreUsedNames(IEnumerable<SequenceRepeatEventViewModel> matches)
        {
            _replacedNamesDictionary.Clear();
            if (matches != null)
            {
                foreach (var sequenceRepeatEventViewModel in matches)
                {
                    _replacedNamesDictionary.Add(sequenceRepeatEventViewModel, sequenceRepeatEventViewModel.NameTag); 
                }
            }
        }

        /// <summary>
        /// Handles repeats that point at a name tag being removed. Returns true only when the user
        /// declines the prompt, which cancels the removal. Otherwise the affected repeats are reset
        /// to "End", and false lets the removal go ahead. On a cut, the repeats are first recorded
        /// for PasteCmd, with no prompt.
        /// </summary>
        private bool RemoveNameTagConnection(List<string> remainingRepeatTags, SequenceNameTagEventViewModel nameTagEvent, bool cut)
        {
            // Every call during a cut starts by clearing the record. After a cut, the record holds
            // only the repeats found for the last selected name tag, and it is empty if that tag
            // had none.
            if (cut)
            {
                // Clear the last replaced names
                StoreUsedNames(null);
            }

            // Only repeats whose tag is both this name tag and one of the remaining repeat tags are
            // affected.
            var repList = Children.OfType<SequenceRepeatEventViewModel>().
                Where(item => item.NameTag == nameTagEvent.NameTag &&
                            remainingRepeatTags.Contains(item.NameTag)).ToList();

            // Selected repeats with this tag are included as well whenever at least one unselected
            // repeat uses it. With no match, removal proceeds unchanged.
            if (repList.Count == 0)
            {
                return false;
            }

            if (cut)
            {
                StoreUsedNames(repList);
            }
            else
            {
                // ReSharper disable once LocalizableElement
                var result = MessageBox.Show(String.Format("The Name Tag {0} is in use.{1}All uses will be reset to {2}{1}Continue Yes / No", nameTagEvent.NameTag, Environment.NewLine, "End"), "Sequencer Error", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                // Any answer other than Yes keeps the name tag and aborts the removal.
                if (result != MessageBoxResult.Yes)
                {
                    return true;
                }
            }

            // Each reset marks the sequence modified, which rebuilds the structure once per
            // repeat.
            foreach (var sequenceRepeatEventViewModel in repList)
            {
                sequenceRepeatEventViewModel.NameTag = "End";
                MarkAsModified(this, ModifiedType.Modified);
            }

            return false;
        }

        /// <summary>
        /// Marks with this sequence as origin, so the structure, counts and duration refresh.
        /// </summary>
        public void MarkOptionsModified()
        {
            MarkAsModified(this, ModifiedType.Modified);
        }

        /// <summary>
        /// Fills the shared clipboard with the model events of the selection. It runs only when the
        /// first selected item is an event view model, and non-event items in the selection are
        /// skipped. Returns whether the clipboard now has data to paste, which gates removal in
        /// CutCmd.
        /// </summary>
        private bool CopySelection()
        {
            SequenceClipboard.Instance().Clear();

            if (FirstSelectedItem is SequenceEventBaseViewModel)
            {
                foreach (object item in SelectedItems)
                {
                    SequenceEventBaseViewModel eventVM = item as SequenceEventBaseViewModel;
                    if (eventVM != null)
                    {
                        SequenceClipboard.Instance().StoreToClipboard(eventVM.SequenceEvent);
                    }
                }

                return SequenceClipboard.Instance().CanPaste;

            }

            SequenceClipboard.Instance().Clear();
            return false;
        }

        /// <summary>
        /// Removes only when something was copied. Removal runs in cut mode, so name tag conflicts
        /// are recorded instead of prompting.
        /// </summary>
        public override void CutCmd()
        {
            if (CopySelection())
            {
                RemoveEventCommand(true);
            }

            CanPaste = CanInsert && SequenceClipboard.Instance().CanPaste;
        }

        public override void CopyCmd()
        {
            CopySelection();

            CanPaste = CanInsert && SequenceClipboard.Instance().CanPaste;
        }

        /// <summary>
        /// Pastes clipboard events before the first selected item. Pasted name tags are first made
        /// unique against existing tags and against tags already pasted in this operation. Each
        /// item is then inserted in order, with update set only where IsLast returns true.
        /// </summary>
        public override void PasteCmd()
        {
            if (CanPaste)
            {
                List<SequenceEventBase> items = SequenceClipboard.Instance().GetPastableData();
                if (items.Any())
                {
                    List<string> copiedTags = new List<string>();
                    foreach (var copiedTag in items.OfType<SequenceNameTagEvent>())
                    {
                        // When a different tag comes back, repeats in the same paste that named
                        // the old tag are renamed along with it.
                        var tag = _nameTagCollection.MakeUniqueNameTag(copiedTag.NameTag, copiedTags);
                        if (tag != copiedTag.NameTag)
                        {
                            foreach (var item in items.OfType<SequenceRepeatEvent>().Where(item => item.NameTag == copiedTag.NameTag))
                            {
                                item.NameTag = tag;
                            }

                            copiedTag.NameTag = tag;
                        }

                        copiedTags.Add(tag);
                    }

                    // The insertion point comes from the selection and advances with each item, so
                    // the pasted block keeps its order.
                    int index = IndexOf(FirstSelectedItem);
                    foreach (SequenceEventBase se in items)
                    {
                        SequenceRepeatEvent repeatEvent = se as SequenceRepeatEvent;
                        // A pasted repeat whose tag is neither in the collection for the insertion
                        // index nor among the pasted name tags is reset to "End".
                        if (repeatEvent != null && !NameTagCollection(index).ContainsValue(repeatEvent.NameTag) && !copiedTags.Contains(repeatEvent.NameTag))
                        {
                            repeatEvent.NameTag = "End";
                        }

                        SequenceNameTagEvent nameEvent = se as SequenceNameTagEvent;
                        if (nameEvent != null)
                        {
                            // Reselect the paste-in place repeats
                            foreach (var sequenceRepeatEventViewModel in _replacedNamesDictionary)
                            {
                                var child = Children.IndexOf(sequenceRepeatEventViewModel.Key);

                                // Only recorded repeats that are still in Children and lie above
                                // the insertion point are pointed at this pasted name tag.
                                if (child >= 0 && child < index)
                                {
                                    sequenceRepeatEventViewModel.Key.NameTag = nameEvent.NameTag;
                                }
                            }

                            // We have done the above, now stop the next pasted item doing this.
                            StoreUsedNames(null);
                        }
                        
                        AddEvent(se, index, items.IsLast(se));
                        index++;
                    }
                }
            }
        }
    }
}
