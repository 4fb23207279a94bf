/*
 * Keeps a view model for one sequence event whose children are per-device sequences, and keeps
 * that list in step with the event model's DeviceSequences dictionary, which is keyed by
 * DeviceReference. Adding, pasting and removing devices first update the dictionary, then the
 * child collection, then UpdateDeviceUse, which rebuilds the list of devices that can still be
 * added. SelectedItemChanged turns that list and the current selection into the CanInsert,
 * CanPaste, CanCopy, CanEdit and CanRemove flags. Cut, copy and paste go through the shared
 * DevicesClipboard singleton, and UI commands are created lazily and cached.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;
using GenericDevice = Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder.GenericDevice;

#endregion


namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Class to manage a Sequence Event
    /// </summary>
    public sealed class SequenceEventViewModel : SequenceEventBaseViewModel
    {
        #region Fields

        /// <summary>
        /// The underlying sequence event
        /// </summary>
        private readonly Model.Sequencer.SequenceEvent _sequenceEvent;

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceEventViewModel"/> class.
        /// </summary>
        /// <param name="sequenceEvent">The sequence event.</param>
        /// <param name="sequenceOwner">The sequence owner.</param>
        /// <param name="sequenceElementOwner">The parent (owner) sequenceElement.</param>
        /// <param name="topLevel">The containing top level item (usually a SequenceEventViewModel</param>
        public SequenceEventViewModel(Model.Sequencer.SequenceEvent sequenceEvent, ISequenceOwner sequenceOwner,
            ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(
                sequenceOwner, sequenceElementOwner, topLevel,
                "Event", true)
        {
            _sequenceEvent = sequenceEvent;
            DisplayText = "";
            // A null or empty model name shows as "Event"; the Name setter applies the same rule
            // so the two stay consistent.
            DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Event" : _sequenceEvent.Name;
            CreateViewModels();
        }

        private void CreateViewModels()
        {
            // One child per dictionary entry, in the dictionary's enumeration order and not
            // sorted; only later inserts through InsertChild sort the list.
            Children = new ObservableCollection<SequenceElementViewModel>(
                _sequenceEvent.DeviceSequences.AsEnumerable().Select(item =>
                    new DeviceSequenceViewModel(item.Value, _sequenceOwner, this, TopLevel)).ToList());
            // UpdateDeviceUse runs before the first item is selected, so _unusedDevices is already
            // set when SelectedItemChanged reads its Count.
            UpdateDeviceUse();
            SetSelectedItem(Children.FirstOrDefault(), false);
            // Building the children is not a user edit, so any modified state left by construction
            // is cleared.
            ClearModifiedFlag();
        }

        /// <summary>
        /// Adds a device to the event, used both by the add-device command and by paste, which
        /// passes the copied sequence; a device already present is skipped silently, so a repeat
        /// add or paste changes nothing.
        /// </summary>
        private void AddDevice(DeviceReference deviceRef, DeviceSequence deviceSequence = null)
        {
            if (_sequenceEvent.DeviceSequences.ContainsKey(deviceRef))
                return;
            if (deviceSequence == null)
                deviceSequence = new DeviceSequence(deviceRef);
            var deviceSequenceViewModel = new DeviceSequenceViewModel(deviceSequence, _sequenceOwner, this, TopLevel);
            // The model entry goes in before UpdateDeviceUse runs, so the new device drops out of
            // the unused list before the child is inserted and selected.
            _sequenceEvent.DeviceSequences.Add(deviceRef, deviceSequence);
            UpdateDeviceUse();
            InsertChild(null, deviceSequenceViewModel);
            SetSelectedItem(deviceSequenceViewModel, true);
            deviceSequenceViewModel.MarkAsModified(this, ModifiedType.ElementAdded);
        }

        /// <summary>
        /// With an explicit index the base class places the item; with a null index the whole child
        /// list is rebuilt, sorted by DeviceReference.Device.
        /// </summary>
        protected override void InsertChild(int? index, SequenceElementViewModel item, bool update = true)
        {
            if (index != null)
            {
                base.InsertChild(index, item, update);
                return;
            }
            var devices = Children.OfType<DeviceSequenceViewModel>().ToList();
            devices.Add(item as DeviceSequenceViewModel);

            // Example: children for devices "A" and "C" plus a new "B" give a fresh collection
            // ordered A, B, C. Only DeviceSequenceViewModel children survive the rebuild, because
            // of the OfType filter above.
            Children = new ObservableCollection<SequenceElementViewModel>(
                            devices.OrderBy(x => x.DeviceReference.Device).ToList()
                        );
            if (update)
            {
                ChildCollectionChanged(_level);
                UpdateSelectedItem();
            }
        }

        /// <summary>
        /// A child matches when it is a device sequence whose DeviceReference equals the given one;
        /// any other kind of child never matches.
        /// </summary>
        private bool MatchChild(SequenceElementViewModel child, DeviceReference device)
        {
            var deviceSequenceViewModel = child as DeviceSequenceViewModel;
            if (deviceSequenceViewModel == null)
                return false;
            return deviceSequenceViewModel.DeviceSequence.DeviceReference == device;
        }

        /// <summary>
        /// Returns the first matching child, or null when the device has no child; the indexer
        /// below passes this straight through.
        /// </summary>
        private DeviceSequenceViewModel FindViewModel(DeviceReference device)
        {
            var matchedItems = Children.AsEnumerable().Where(item => MatchChild(item, device)).ToList();
            if (matchedItems.Count > 0)
                return matchedItems[0] as DeviceSequenceViewModel;
            return null;
        }


        #region overrides

        public override void SelectedItemChanged()
        {
            base.SelectedItemChanged();
            // Copy and remove need at least one selected item, insert needs at least one unused
            // device, and paste also needs clipboard content that DevicesClipboard accepts for the
            // devices already in the event.
            CanCopy = SelectedItems != null && SelectedItems.Count > 0;
            CanInsert = _unusedDevices.Count > 0;
            CanPaste = CanInsert && DevicesClipboard.Instance.CanPasteDevices(_sequenceEvent.Devices);
            CanEdit = SelectedItem != null && SelectedItem.CanView;
            CanRemove = SelectedItems != null && SelectedItems.Count > 0;
        }

        #endregion

        #region Commands

        /// <summary>
        /// The device argument is the full name picked in the drop-down, which is closed first; a
        /// null, empty or unmatched name adds nothing.
        /// </summary>
        private void AddDeviceCommand(string device)
        {
            DeviceDropDown.IsOpen = false;
            if (!string.IsNullOrEmpty(device))
            {
                // The name is matched against Fullname of the owner's available devices, taking
                // the first match.
                var deviceRef = _sequenceOwner.AvailableDevices().Select(item => item.Key).FirstOrDefault(item => item.Fullname == device);
                if (deviceRef != null)
                {
                    AddDevice(deviceRef);
                }
            }
        }

        private void RemoveDeviceCommand()
        {
            if (CanRemove)
            {
                // Only DeviceSequenceViewModel items among the selection are removed, with update
                // passed as true for each RemoveChild call.
                RemoveDevices(SelectedItems.OfType<DeviceSequenceViewModel>().ToList(), true);
            }
        }

        private void GotoDeviceCommand()
        { if (CanEdit)
                SelectedItem.SelectItem(true);
        }

        #endregion

        #region override methdods

        /// <summary>
        /// Goes through RemoveDeviceCommand, so nothing happens unless CanRemove was set by the
        /// last selection change.
        /// </summary>
        public override void RemoveSelected()
        {
            RemoveDeviceCommand();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds UnusedDevices and AreDevicesAvailable; it has to run after every change to
        /// DeviceSequences, or the add list and CanInsert go stale.
        /// </summary>
        public void UpdateDeviceUse()
        {
            var availableDevices = _sequenceOwner.AvailableDevices();
            var usedDevices = _sequenceEvent.DeviceSequences.Keys.Select(item => item).ToList();
            // For each used device that DeviceModel knows by serial number, the ID of its first
            // DeviceModel entry is collected here.
            var usedMotherboards = _sequenceEvent.DeviceSequences.Keys.Where(item => DeviceModel.Instance[item.SerialNo] != null)
                .Select(item => DeviceModel.Instance[item.SerialNo][0].ID).ToList();

            // A device is left out if it is used itself, if it is one of those first-entry IDs, or
            // if the first-entry ID for its own serial number is already used. Example: with X
            // used and DeviceModel[X.SerialNo][0].ID equal to M, device M is excluded too. The
            // result is sorted by Device.
            var unused =
                availableDevices.Where(
                    item =>
                        !usedDevices.Contains(item.Key) && !usedMotherboards.Contains(item.Key) &&
                        !usedDevices.Contains(DeviceModel.Instance[item.Key.SerialNo][0].ID))
                    .Select(item => DeviceReferenceViewModel.GetDeviceReferenceViewModel(item.Key, item.Value.CoreDevice.DeviceName))
                    .OrderBy(item => item.Device)
                    .ToList();
            // Available devices that are not used, are on channel 0 and whose CoreDevice
            // implements IGetFunctionCollection each get GetDeviceReferenceViewModel called with
            // true; the returned objects are not kept here.
            var functionActors = _sequenceOwner.AvailableDevices()
                .Where(item => !usedDevices.Contains(item.Key) && item.Value.Channel == 0 && item.Value.CoreDevice is DeviceManagerCLI.FunctionActors.IGetFunctionCollection)
                .Select(item => item.Key)
                .ToList();
            foreach (var functionActor in functionActors)
            {
                DeviceReferenceViewModel.GetDeviceReferenceViewModel(functionActor, true);
            }
            UnusedDevices = new ReadOnlyCollection<DeviceReferenceViewModel>(unused);
            AreDevicesAvailable = UnusedDevices.Count > 0;
        }

        /// <summary>
        /// Removes the children for the given references without per-child update, then refreshes
        /// device use and marks the event modified only if at least one was found; the return value
        /// says whether anything changed.
        /// </summary>
        public bool RemoveDevices(IList<DeviceReference> devices)
        {
            bool changed = false;
            foreach (var device in devices)
            {
                var deviceSequenceViewModel = FindViewModel(device);
                if (deviceSequenceViewModel != null)
                {
                    // The dictionary key is taken from the child's own sequence, the same key
                    // FindViewModel matched on.
                    _sequenceEvent.DeviceSequences.Remove(deviceSequenceViewModel.DeviceSequence.DeviceReference);
                    int index = Children.IndexOf(deviceSequenceViewModel);
                    if (index >= 0 && index < Children.Count)
                        RemoveChild(index, false);
                    changed = true;
                }
            }
            if (changed)
            {
                UpdateDeviceUse();
                MarkAsModified(this, ModifiedType.ElementRemoved);
            }
            return changed;
        }

        /// <summary>
        /// Unlike the overload above, this one always refreshes device use and marks the event
        /// modified, even when the list is empty or nothing is found.
        /// </summary>
        public void RemoveDevices(List<DeviceSequenceViewModel> items, bool update)
        {
            foreach (var item in items)
            {
                if (item!=null)
                    _sequenceEvent.DeviceSequences.Remove(item.DeviceSequence.DeviceReference);
                int index = Children.IndexOf(item);
                if (index >= 0 && index < Children.Count)
                    RemoveChild(index, update);
            }
            UpdateDeviceUse();
            MarkAsModified(this, ModifiedType.ElementRemoved);
        }

        #endregion

        #region properties

        public override SequenceEventBase SequenceEvent
        {
            get
            {
                return _sequenceEvent;
            }
        }

        /// <summary>
        /// returns the device view model for a device entry
        /// </summary>
        /// <value>
        /// The <see cref="DeviceSequenceViewModel" />.
        /// </value>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public DeviceSequenceViewModel this[DeviceReference device]
        {
            get
            {
                return FindViewModel(device);
            }
        }

        public string Description
        {

            // A null model description reads as an empty string.
            get { return _sequenceEvent.Description ?? ""; }
            set
            {
                _sequenceEvent.Description = value;
                RaisePropertyChanged(() => Description);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public string Name
        {

            // A null model name reads as "Unnamed" here, while DisplayName shows "Event" for a
            // null or empty name.
            get { return _sequenceEvent.Name ?? "Unnamed"; }
            set
            {
                _sequenceEvent.Name = value;
                RaisePropertyChanged(() => Name);
                MarkAsModified(this, ModifiedType.Modified);
                // DisplayName is recomputed after the change is raised and marked, using the value
                // just stored in the model.
                DisplayName = (string.IsNullOrEmpty(_sequenceEvent.Name) ? "Event" : _sequenceEvent.Name);
            }
        }

        private ReadOnlyCollection<string> _usedDevices;

        public ReadOnlyCollection<string> UsedDevices
        {
            get { return _usedDevices; }
            set
            {
                _usedDevices = value;
                RaisePropertyChanged(() => UsedDevices);
            }
        }

        private bool _areDevicesAvailable;

        public bool AreDevicesAvailable
        {
            get { return _areDevicesAvailable; }
            set
            {
                _areDevicesAvailable = value;
                RaisePropertyChanged(() => AreDevicesAvailable);
            }
        }

        private ReadOnlyCollection<DeviceReferenceViewModel> _unusedDevices;

        public ReadOnlyCollection<DeviceReferenceViewModel> UnusedDevices
        {
            get
            {
                return _unusedDevices;
            }
            set
            {
                _unusedDevices = value;
                RaisePropertyChanged(() => UnusedDevices);
            }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect,
            List<SequenceValidationResult> results,
            SequenceValidationDefinition validationDefinition)
        {
            // The invalid flag is cleared first, so the result reflects only this pass; every
            // child is validated even after one fails.
            ClearInvalidFlag();
            foreach (var child in Children)
                child.ValidateElement(eventNo, deviceRef, autoCorrect, results, validationDefinition);
            // A child changed during validation, for example by autoCorrect, marks this event as
            // ChildModified.
            if (Children.Any(item => item.IsModified))
                MarkAsModified(this, ModifiedType.ChildModified);

            if (Children.Any(item => item.IsInvalid))
                MarkAsInvalid(InvalidType.ChildInvalid, false);

            // True only when no invalid state was set during this pass.
            return !IsInvalid;
        }

        public override bool ProcessDeviceSettingsChanges(DeviceReference deviceReference)
        {
            // The non-short-circuit | makes every child process the change; the result is true if
            // any child returned true.
            return Children.Aggregate(false, (current, sequenceElementViewModel) => current | sequenceElementViewModel.ProcessDeviceSettingsChanges(deviceReference));
        }
        #endregion

        /// <summary>
        /// Builds the device table - used for spreadsheet import/export
        /// </summary>
        /// <param name="deviceDefinitions">The device definitions.</param>
        public override void BuildDeviceTable(List<DeviceDefinition> deviceDefinitions)
        {
            // Each child adds its own rows to the shared list, in child order.
            foreach (var sequenceElement in Children)
                sequenceElement.BuildDeviceTable(deviceDefinitions);
        }

        #region cut\copy\paste methods
        /// <summary>
        /// The clipboard is cleared before anything else, so copying with no device sequences
        /// selected leaves it empty and returns false.
        /// </summary>
        private bool CopySelection()
        {
            DevicesClipboard.Instance.Clear();
            var deviceSequences = SelectedItems.OfType<DeviceSequenceViewModel>().ToList();
            if (deviceSequences.Count > 0)
            {
                foreach (var item in deviceSequences)
                    DevicesClipboard.Instance.StoreToClipboard(new DevicesClipboard.DeviceSequencePair(item.DeviceReference.Device, item.DeviceSequence));
                // Returns the clipboard's own CanPaste flag, which CutCmd uses to decide whether
                // to remove the selection.
                return DevicesClipboard.Instance.CanPaste;
            }
            return false;
        }
        public override void CutCmd()
        {
            // The selection is removed only when the copy produced pasteable data, so a failed
            // copy never deletes devices.
            if (CopySelection())
                RemoveDeviceCommand();
            // CanPaste is recomputed after the cut because the clipboard content and the event's
            // devices may both have changed.
            CanPaste = CanInsert && DevicesClipboard.Instance.CanPasteDevices(_sequenceEvent.Devices);
        }

        public override void CopyCmd()
        {
            CopySelection();
            CanPaste = CanInsert && DevicesClipboard.Instance.CanPasteDevices(_sequenceEvent.Devices);
        }

        public override void PasteCmd()
        {
            if (CanPaste)
            {
                // Each pasted pair goes through AddDevice, so devices already in the event are
                // skipped and the rest are inserted, sorted and selected one after another.
                var deviceSequences = DevicesClipboard.Instance.GetPastableData();
                if (deviceSequences.Any())
                    foreach (var pair in deviceSequences)
                        AddDevice(pair.Reference, pair.Sequence);
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Gets the add device command.
        /// </summary>
        /// <value>
        /// The add device command.
        /// </value>
        private ICommand _getAddDeviceCommand;
        public ICommand ClickAddDeviceCommand
        {
            // Each command is created on first access and the same instance is returned
            // afterwards; this one takes the device full name as its parameter.
            get { return _getAddDeviceCommand ?? (_getAddDeviceCommand = new RelayCommand<string>(AddDeviceCommand)); }
        }

        /// <summary>
        /// Gets the remove device command.
        /// </summary>
        /// <value>
        /// The remove device command.
        /// </value>
        private ICommand _getRemoveDeviceCommand;
        public ICommand ClickRemoveDeviceCommand
        {
            get { return _getRemoveDeviceCommand ?? (_getRemoveDeviceCommand = new RelayCommand(RemoveDeviceCommand)); }
        }

        /// <summary>
        /// Gets the goto device command.
        /// </summary>
        /// <value>
        /// The goto device command.
        /// </value>
        private ICommand _getGotoDeviceCommand;
        public ICommand ClickGotoDeviceCommand
        {
            // Runs GotoDeviceCommand, which selects the current child only when CanEdit is set.
            get { return _getGotoDeviceCommand ?? (_getGotoDeviceCommand = new RelayCommand(GotoDeviceCommand)); }
        }

        /// <summary>
        /// Gets the drop down helper for device use UI
        /// </summary>
        /// <value>
        /// The device drop down.
        /// </value>
        private DropDownHelper _deviceDropDown;
        public DropDownHelper DeviceDropDown
        {
            get
            {
                // Created lazily with this view model as its owner; AddDeviceCommand closes it
                // through IsOpen.
                return _deviceDropDown ?? (_deviceDropDown = new DropDownHelper(this));
            }
        }

        private ICommand _getCutCommand;
        public ICommand ClickCutEventCommand
        {
            // Cut, copy and paste commands call the public override methods, so the UI gets the
            // same checks as direct callers.
            get { return _getCutCommand ?? (_getCutCommand = new RelayCommand(CutCmd)); }
        }


        private ICommand _getCopyCommand;
        public ICommand ClickCopyEventCommand
        {
            get { return _getCopyCommand ?? (_getCopyCommand = new RelayCommand(CopyCmd)); }
        }

        private ICommand _getPasteCommand;
        public ICommand ClickPasteEventCommand
        {
            get { return _getPasteCommand ?? (_getPasteCommand = new RelayCommand(PasteCmd)); }
        }
        #endregion
  
    }
}
