/*
 * Builds the editable view model for one device's run of actions inside a sequence and keeps it in
 * step with the DeviceSequence model it wraps. The constructor looks up the live device, fills the
 * function menus from the device's function collection and builds one child view model per model
 * action, plus a trailing End row. Insert, remove, cut, copy and paste change the model's
 * DeviceActions list and the Children collection together, then rebuild the model's sequence
 * structure. Name tags and the repeat steps that point at them are tracked in a shared
 * NameTagCollection, which is rebuilt whenever Children changes. Validation and the device table
 * read the same cached device and function data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class DeviceSequenceViewModel : SequenceElementViewModel
    {
        #region private fields

        /// <summary>
        /// The model being edited. Every insert and remove changes its DeviceActions list at the
        /// same index as the matching change to Children.
        /// </summary>
        private readonly DeviceSequence _deviceSequence;
        /// <summary>
        /// Stays false whenever _device is null, so members that dereference _device after checking
        /// DeviceValid rely on this.
        /// </summary>
        private bool _deviceValid;
        private bool _showActuator;
        /// <summary>
        /// Maps each name tag to the child index that defines it. RebuildNameTagCollection refills
        /// it after every change to Children.
        /// </summary>
        private readonly NameTagCollection _nameTagCollection = new NameTagCollection();
        /// <summary>
        /// Holds repeat steps whose name tag was reset to End during a cut, along with their old
        /// tag. A later paste of a name tag can point them back at it.
        /// </summary>
        private readonly Dictionary<DeviceRepeatActionViewModel, string> _replacedNamesDictionary = new Dictionary<DeviceRepeatActionViewModel, string>();

        // Device Functions
        private ReadOnlyCollection<FunctionDescriptionViewModel> _functionNames;
        /// <summary>
        /// Last flat snapshot of available functions. UpdateFunctionMenus compares against it to
        /// tell whether the menus must be rebuilt.
        /// </summary>
        private SortedDictionary<string, string> _flatFunctionsList;
        private bool _isFunctionNamesEnabled;

        // Commands
        private ICommand _getInsertDeviceActionCommand, _getRemoveDeviceActionCommand, _getGotoDeviceActionCommand, _getCutCommand, _getCopyCommand, _getPasteCommand;
        
        /// <summary>
        /// The command objects are created on first read and then reused, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand ClickInsertDeviceActionCommand
        {
            // The command parameter is the function key chosen in the insert menu.
            get { return _getInsertDeviceActionCommand ?? (_getInsertDeviceActionCommand = new RelayCommand<string>(InsertDeviceActionCommand)); }
        }

        public ICommand ClickRemoveDeviceActionCommand
        {
            get { return _getRemoveDeviceActionCommand ?? (_getRemoveDeviceActionCommand = new RelayCommand(RemoveSelected)); }
        }

        public ICommand ClickGotoDeviceActionCommand
        {
            get { return _getGotoDeviceActionCommand ?? (_getGotoDeviceActionCommand = new RelayCommand(GotoDeviceActionCommand)); }
        }

        public ICommand ClickCutDeviceCommand
        {
            get { return _getCutCommand ?? (_getCutCommand = new RelayCommand(CutCmd)); }
        }

        public ICommand ClickCopyDeviceCommand
        {
            get { return _getCopyCommand ?? (_getCopyCommand = new RelayCommand(CopyCmd)); }
        }

        public ICommand ClickPasteDeviceCommand
        {
            get { return _getPasteCommand ?? (_getPasteCommand = new RelayCommand(PasteCmd)); }
        }

        // Drop Down menus
        private DropDownHelper _deviceAction1DropDown, _deviceAction2DropDown, _deviceDropDown;

        public DropDownHelper DeviceAction1DropDown
        {
            // Each drop-down helper is created on first use and reused afterwards.
            get { return _deviceAction1DropDown ?? (_deviceAction1DropDown = new DropDownHelper(this)); }
        }

        public DropDownHelper DeviceAction2DropDown
        {
            get { return _deviceAction2DropDown ?? (_deviceAction2DropDown = new DropDownHelper(this)); }
        }

        public DropDownHelper DeviceDropDown
        {
            get { return _deviceDropDown ?? (_deviceDropDown = new DropDownHelper(this)); }
        }

        private DeviceReferenceViewModel _deviceReferenceViewModel;
        private SequenceDeviceDefinitionViewModel _deviceDefinitionViewModel;

        /// <summary>
        /// The live device that matches the sequence's device reference, or null when no available
        /// device has that reference.
        /// </summary>
        private readonly GenericDeviceHolder.GenericDevice _device;


        #endregion // private fields

        #region constructor

        /// <summary>
        /// The device is resolved once, here, and never replaced. A device that becomes available
        /// later is not picked up by this instance.
        /// </summary>
        public DeviceSequenceViewModel(DeviceSequence deviceSequence, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _deviceSequence = deviceSequence;

            //check Device is available
            var devices = sequenceOwner.AvailableDevices();
            // Both a missing key and a missing device leave _device null, and every later path
            // treats that as an unavailable device.
            _device = devices.ContainsKey(deviceSequence.DeviceReference) ? devices[deviceSequence.DeviceReference] : null;
            if (_device != null)
            {
                DeviceValid = _deviceSequence.IsDeviceValid;
                ShowActuator = DeviceValid && !String.IsNullOrEmpty(Actuator);
                // The menus are built only when a device exists. Otherwise an empty list is set,
                // so FunctionNames is never null afterwards.
                UpdateFunctionMenus();
            }
            else
            {
                DeviceValid = false;
                ShowActuator = false;
                FunctionNames = new ReadOnlyCollection<FunctionDescriptionViewModel>(new List<FunctionDescriptionViewModel>());
            }
            // DeviceValid has to be set before this call, because CreateViewModels builds
            // DeviceAction children only for a valid device.
            CreateViewModels();
            // The handler attaches to the collection that CreateViewModels just assigned, so it
            // must come after that call.
            Children.CollectionChanged += ChildrenOnCollectionChanged;
            IsExpanded = true;
            _level = LevelTypes.Device;
            // Only the constructor sets this, from the menu built above.
            IsFunctionNamesEnabled = FunctionNames.Count > 0;
        }

        #endregion // constructor

        #region Private Methods

        /// <summary>
        /// </summary>
        /// <returns>returns true if the Device changed</returns>
        private bool UpdateFunctionMenus()
        {
            // Function Names and descriptions - returned as a dictionary
            var newFlatFunctionList = GetFunctionCollection().GetAvailableFunctionDescriptions();
            // First check if any changes
            if (_flatFunctionsList != null && newFlatFunctionList.SequenceEqual(_flatFunctionsList))
            {
                // no changes 
                return false;
            }
            // A SortedDictionary keeps its entries ordered by key, so the SequenceEqual check
            // above compares pair by pair in a stable order.
            _flatFunctionsList = newFlatFunctionList;

            var functionCollection = GetFunctionCollection();
            // PTP functions are placed at the top level of the menu. Each non-empty group from the
            // loop below is added after them as a parent entry that holds its own functions.
            var functionList = functionCollection.GetAvailableFunctionDescriptions(FunctionActorCollection.FunctionGroups.PTP)
                .Select(item => new FunctionDescriptionViewModel(item.Key, functionCollection.GetFunctionDisplayName(item.Key), item.Value)).ToList();

            var functionGroups = functionCollection.GetAvailableFunctionGroups();
            foreach (var group in functionGroups)
            {
                var groupItems = functionCollection.GetAvailableFunctionDescriptions(group);
                // Groups with no functions, or a null result, add no submenu.
                if (groupItems != null && groupItems.Count > 0)
                {
                    // The group's string value is used both as key and display name. A null
                    // description marks the entry as a group rather than a function.
                    var functionDescription = new FunctionDescriptionViewModel(EnumAttribute.GetStringValue(group), EnumAttribute.GetStringValue(group), null);
                    functionDescription.FunctionNames = new ReadOnlyCollection<FunctionDescriptionViewModel>(groupItems.Select(item => new FunctionDescriptionViewModel(item.Key, functionCollection.GetFunctionDisplayName(item.Key), item.Value)).ToList());
                    functionList.Add(functionDescription);
                }
            }

            FunctionNames = new ReadOnlyCollection<FunctionDescriptionViewModel>(functionList);

            return true;
        }

        /// <summary>
        /// </summary>
        /// <param name="deviceReference"></param>
        /// <returns>returns true if the Device changed</returns>
        public override bool ProcessDeviceSettingsChanges(DeviceReference deviceReference)
        {
            // Changes for another device, or for a device that was never resolved, leave this
            // element untouched and report no change.
            if (_device == null || _device.ID != deviceReference)
            {
                return false;
            }
            DeviceValid = _deviceSequence.IsDeviceValid;
            ShowActuator = DeviceValid && !String.IsNullOrEmpty(Actuator);
            // Returns true only when the set of available functions really differs from the last
            // snapshot.
            return UpdateFunctionMenus();
        }

        private void ChildrenOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Any add, remove or move changes the child indexes, so the whole name-tag index map
            // is rebuilt.
            RebuildNameTagCollection();
        }

        /// <summary>
        /// Create the View Models from the Model
        /// </summary>
        private void CreateViewModels()
        {
            var childList = new List<SequenceElementViewModel>();
            foreach (var deviceAction in _deviceSequence.DeviceActions)
            {
                // While the device is invalid, regular DeviceAction entries get no view model.
                // Absent actions still get placeholders.
                if (deviceAction is DeviceAction)
                {
                    if (DeviceValid)
                    {
                        var functionActionCollection = GetFunctionCollection();
                        FunctionActor functionItem = functionActionCollection.GetFunctionActor(deviceAction.FunctionName);
                        List<FunctionParameterDefinition> definitions = functionActionCollection.GetFunctionParametersDefinitions(deviceAction.FunctionName);
                        // The description texts come from the device's function actor, and the
                        // parameter definitions come from the same collection.
                        childList.Add(DeviceActionBaseViewModel.CreateViewModel(deviceAction as DeviceAction, definitions, functionItem.Description, functionItem.LongDescription, _sequenceOwner, this, TopLevel));
                    }
                }
                else if (deviceAction is AbsentDeviceAction)
                {
                    childList.Add(new AbsentDeviceActionViewModel(deviceAction as AbsentDeviceAction, "Function Description unavailable", _sequenceOwner, this, TopLevel));
                }
            }

            // The End row always sits last and has no matching model action. A model with 3
            // actions therefore gives 4 children when every action has a view model.
            childList.Add(new EndDeviceActionViewModel(_sequenceOwner, this, TopLevel));
            Children = new ObservableCollection<SequenceElementViewModel>(childList);
            // Starts with the first child selected, which is the End row when the model has no
            // actions.
            SetSelectedItem(Children.FirstOrDefault(), false);
            RebuildNameTagCollection();
        }

        private void InsertDeviceActionCommand(string function)
        {
            // The menu is closed first, so it closes even when nothing is inserted.
            DeviceAction2DropDown.IsOpen = false;
            if (!String.IsNullOrEmpty(function) && DeviceValid)
            {
                // The new action is inserted before the first selected item.
                InsertAction(FirstSelectedItem, function);
            }
        }

        /// <summary>
        /// When cut is true, name-tag links are saved for a later paste rather than confirmed with
        /// the user.
        /// </summary>
        private void RemoveDeviceActionCommand(bool cut)
        {
            if (CanRemove && DeviceValid)
            {
                var n1 = Children.IndexOf(FirstSelectedItem);
                var nToRemove = SelectedItems.Count;
                // Keeps the End row out of the removal. With 3 actions and 4 children, selecting
                // rows 1 to 2 gives 1+2=3 ≤ 3 and proceeds, while selecting the End row at 3 gives
                // 3+1=4 > 3 and does nothing.
                if (n1 >= 0 && n1 + nToRemove <= _deviceSequence.DeviceActions.Count)
                {
                    // Tags still referenced by repeat steps that survive this removal. Only these
                    // need reconnecting when a name tag is removed.
                    var remainingRepeatTags = Children.OfType<DeviceRepeatActionViewModel>().Where(item => !SelectedItems.Contains(item)).Select(item => item.NameTag).ToList();
                    // The first name tag whose handler returns true stops the whole removal, which
                    // happens when the user declines the prompt.
                    if (SelectedItems.OfType<DeviceNameTagActionViewModel>().Any(vm => RemoveNameTagConnection(remainingRepeatTags, vm, cut)))
                    {
                        return;
                    }
                    else
                    {
                        // Remove it
                        _deviceSequence.DeviceActions.RemoveRange(n1, nToRemove);
                        // The model is changed before the children and the structure is rebuilt,
                        // so index displays are computed from the shortened list.
                        RemoveChild(n1, nToRemove, true);
                        _deviceSequence.BuildSequenceStructure();
                        MarkAsModified(this, ModifiedType.ElementRemoved);
                    }
                }
            }
        }

        private void GotoDeviceActionCommand()
        {
            if (CanEdit)
            {
                // Makes the first selected item select itself.
                FirstSelectedItem.SelectItem(true);
            }
        }

        public override void SelectedItemChanged()
        {
            // The base sets the flags first, and this override then narrows them for this device.
            base.SelectedItemChanged();
            // No functions means nothing can be inserted, even when the base would allow it.
            CanInsert = CanInsert && FunctionNames.Count > 0;
            // Paste depends on insert and on the clipboard fitting this device, so it is
            // recomputed on every selection change.
            CanPaste = CanInsert && CanPasteClipboard(FunctionParameterDefinition.ValidationMethod.Correct);
            CanCopy = HasContiguousSelection;
            CanRemove = HasContiguousSelection;
        }

        /// <summary>
        /// Returns whether the clipboard contents can be pasted into this device. The result is
        /// cached in the clipboard per device reference, so full validation runs once per clipboard
        /// content and device.
        /// </summary>
        private bool CanPasteClipboard(FunctionParameterDefinition.ValidationMethod mode)
        {
            if(!DeviceActionClipboard.Instance().CanPaste)
            {
                return false;
            }
            // Check if current definition exists
            var deviceReference = _deviceSequence.DeviceReference;
            // A null result means this device has not been checked against the current clipboard
            // yet.
            var canPaste = DeviceActionClipboard.Instance().IsValidated(deviceReference);
            if(canPaste != null)
            {
                return canPaste.Value;
            }
            // First check each function in the clipboard is a valid function name for this device.
            if (DeviceActionClipboard.Instance().GetPastableData().Any(deviceAction => !(QuickValidate(deviceAction, mode)) && mode == FunctionParameterDefinition.ValidationMethod.Correct))
            {
                DeviceActionClipboard.Instance().SetValidatedState(deviceReference, false);
                return false;
            }
            DeviceActionClipboard.Instance().SetValidatedState(deviceReference, true);
            return true;
        }

        /// <summary>
        /// Validates an action by building a temporary view model for it on this device. Unknown
        /// functions and any exception give false.
        /// </summary>
        private bool QuickValidate(DeviceAction deviceAction, FunctionParameterDefinition.ValidationMethod mode)
        {
            if (_device == null || deviceAction == null)
            {
                return false;
            }
            try
            {
                // Checked before the lookups below, so a function this device lacks returns false
                // without going through the catch.
                if (!GetFunctionCollection().GetFunctionNames().Contains(deviceAction.FunctionName))
                {
                    return false;
                }
                var definitions = GetFunctionCollection().GetFunctionParametersDefinitions(deviceAction.FunctionName);
                var functionItem = GetFunctionCollection().GetFunctionActor(deviceAction.FunctionName);
                var newViewModel = DeviceActionBaseViewModel.CreateViewModel(deviceAction, definitions, functionItem.Description, functionItem.LongDescription, _sequenceOwner, this, TopLevel);
                return newViewModel.QuickValidateElement(mode);
            }
            catch (Exception ex)
            {
                // Ignore functions we don't know
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.ViewModels.Sequencer), "InsertAction", ex);
            }
            return false;
        }

        /// <summary>
        /// Inserts an existing model action, used by paste. The model and children are changed at
        /// the same index, and the item after the new one is then selected.
        /// </summary>
        private void InsertAction(SequenceElementViewModel indexItem, DeviceAction deviceAction)
        {
            if (_device == null || deviceAction == null)
            {
                return;
            }
            try
            {
                var definitions = GetFunctionCollection().GetFunctionParametersDefinitions(deviceAction.FunctionName);
                var functionItem = GetFunctionCollection().GetFunctionActor(deviceAction.FunctionName);
                var newViewModel = DeviceActionBaseViewModel.CreateViewModel(deviceAction, definitions, functionItem.Description, functionItem.LongDescription, _sequenceOwner, this, TopLevel);
                var index = Children.IndexOf(indexItem);
                if (index < 0)
                {
                    // An item that is not found appends at the end.
                    index = Children.Count;
                }
                _deviceSequence.DeviceActions.Insert(index, deviceAction);
                _deviceSequence.BuildSequenceStructure();
                newViewModel.MarkAsModified(this, ModifiedType.ElementAdded);
                InsertChild(index, newViewModel);
                // Selects the item that sat at the insertion point before, or the last child when
                // there is none.
                SetSelectedItem(index + 1 < Children.Count ? Children[index + 1] : Children.Last(), true);
            }
            catch (Exception ex)
            {
                // Ignore functions we don't know
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.ViewModels.Sequencer), "InsertAction", ex);
            }
        }

        /// <summary>
        /// Builds a new model action from a function key with its default parameters and inserts it
        /// before indexItem, or appends it when there is no usable index.
        /// </summary>
        private void InsertAction(SequenceElementViewModel indexItem, string function)
        {
            if (!String.IsNullOrEmpty(function) && DeviceValid)
            {
                try
                {
                    // have to create the type, first try and parse the function for the parameter string. 
                    var functionParameters = GetFunctionCollection().GetFunctionParameters(function);
                    var displayName = GetFunctionCollection().GetFunctionDisplayName(function);
                    var definitions = GetFunctionCollection().GetFunctionParametersDefinitions(function);
                    var functionItem = GetFunctionCollection().GetFunctionActor(function);
                    // A null parameter set means the function could not be parsed, so nothing is
                    // inserted.
                    if (functionParameters != null)
                    {
                        var newDeviceAction = DeviceAction.BuildDeviceAction(function, displayName, functionParameters) as DeviceAction;
                        var newViewModel = DeviceActionBaseViewModel.CreateViewModel(newDeviceAction, definitions, functionItem.Description, functionItem.LongDescription, _sequenceOwner, this, TopLevel);
                        int? itemIndex = indexItem == null ? (int?) null : Children.IndexOf(indexItem);
                        // Null, negative, or an index at or past the action count, such as the End
                        // row, appends to the model. Otherwise the action is inserted at that
                        // index.
                        if (!itemIndex.HasValue || itemIndex.Value < 0 || itemIndex.Value >= _deviceSequence.DeviceActions.Count)
                        {
                            _deviceSequence.DeviceActions.Add(newDeviceAction);
                        }
                        else
                        {
                            _deviceSequence.DeviceActions.Insert(itemIndex.Value, newDeviceAction);
                        }
                        _deviceSequence.BuildSequenceStructure();
                        // This check runs after the model has grown by one. With 3 actions and End
                        // selected at 3, the first check appended (3 ≥ 3), but here 3 < 4, so the
                        // view model goes in at index 3 before End, and End at 4 is selected.
                        if (!itemIndex.HasValue || itemIndex.Value < 0 || itemIndex.Value >= _deviceSequence.DeviceActions.Count)
                        {
                            // Reached only when no usable item was given. The last child is then
                            // selected.
                            InsertChild(null, newViewModel);
                            SetSelectedItem(Children.Last(), true);
                        }
                        else
                        {
                            InsertChild(itemIndex.Value, newViewModel);
                            // The previously selected item has moved to index+1 and is selected
                            // again.
                            SetSelectedItem(Children[itemIndex.Value + 1], true);
                        }
                        newViewModel.MarkAsModified(this, ModifiedType.ElementAdded);
                    }
                }
                catch (Exception ex)
                {
                    // Ignore functions we don't know
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.ViewModels.Sequencer), "InsertAction", ex);
                }
            }
        }

        #endregion // Private Methods

        #region Public Properties

        /// <summary>
        /// Gets the device sequence. This is the 'Model' item.
        /// </summary>
        public DeviceSequence DeviceSequence { get { return _deviceSequence; } }

        /// <summary>
        /// Gets the device reference model.
        /// </summary>
        /// <value>
        /// The device reference model.
        /// </value>
        public DeviceReferenceViewModel DeviceReference { get { return _deviceReferenceViewModel ?? (_deviceReferenceViewModel = DeviceReferenceViewModel.GetDeviceReferenceViewModel(_deviceSequence.DeviceReference)); } }
        /// <summary>
        /// Gets the device definition.
        /// </summary>
        /// <value>
        /// The device definition.
        /// </value>
        public SequenceDeviceDefinitionViewModel DeviceDefinition {
            // Looked up once from the top-level overview by the device reference, then cached.
            get { return _deviceDefinitionViewModel ?? (_deviceDefinitionViewModel = TopLevel.OverviewViewModel.GetDeviceDefinition(DeviceReference.Device)); }
        }
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device name extracted from the CoreDevice.
        /// </value>
        public string Device
        {
            // DeviceValid implies _device is non-null, so the dereference here is guarded.
            get { return DeviceValid ? _device.CoreDevice.DeviceName : "Device not available"; }
        }
        /// <summary>
        /// Gets the actuator.
        /// </summary>
        /// <value>
        /// The actuator, retieved from the settings associated with this device.
        /// </value>
        public string Actuator
        {
            // Empty for a missing or non-actuator device, "Unknown" for an actuator device that is
            // not valid, and otherwise the generic name from the device's settings.
            get { return _device != null && (_device.UsesActuators || _device.IsActuator) ? DeviceValid ? DeviceConfigurationManager.GetSettings(_deviceSequence.DeviceReference).DeviceSettingsGenericName : "Unknown" : ""; }
        }
        /// <summary>
        /// Gets the owner sequence event.
        /// </summary>
        /// <value>
        /// The owner sequence event.
        /// </value>
        public SequenceEventViewModel Owner
        {
            get { return ElementOwner as SequenceEventViewModel; }
        }

        /// <summary>
        /// Gets or sets the function names.
        /// </summary>
        /// <value>
        /// The function names supported by this device.
        /// </value>
        public ReadOnlyCollection<FunctionDescriptionViewModel> FunctionNames
        {
            get { return _functionNames; }
            set
            {
                _functionNames = value;
                // Raises change notification so bound menus refresh when UpdateFunctionMenus
                // replaces the list.
                RaisePropertyChanged(() => FunctionNames);
            }
        }

        public bool IsFunctionNamesEnabled
        {
            get { return _isFunctionNamesEnabled; }
            set
            {
                _isFunctionNamesEnabled = value;
                RaisePropertyChanged(() => IsFunctionNamesEnabled);
            }
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Calculates and formats the index string.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>A formatted index string</returns>
        protected override string GetIndexString(int index)
        {
            // The display index is 1-based and the tree is 0-based. Index 1 reads tree entry 0,
            // and with no tree, index 3 shows as "3".
            return _deviceSequence.SequenceTree == null ? $"{index}" : _deviceSequence.SequenceTree.IndexDisplays(index - 1);
        }

        protected override int GetIndentLevel(int index)
        {
            // Uses the same 1-based to 0-based shift as GetIndexString. Without a tree there is no
            // indent.
            return _deviceSequence.SequenceTree == null ? 0 : _deviceSequence.SequenceTree.IndexIndent(index - 1);
        }

        #endregion // Public Methods

        #region ISequenceItem

        /// <summary>
        /// Adds one result and marks this element invalid for an unavailable device, or for the
        /// first child whose function the device no longer offers. Checking stops at that first
        /// failure.
        /// </summary>
        private bool ValidateDeviceFunction(int eventNo, DeviceReference deviceRef, List<SequenceValidationResult> results)
        {
            if (!DeviceValid)
            {
                results.Add(new SequenceValidationResult(eventNo, deviceRef, "", "Device not available"));
                MarkAsInvalid(InvalidType.Invalid);
                return false;
            }
            // Function Names and descriptions - returned as a dictionary
            var flatFunctionsList = GetFunctionCollection().GetAvailableFunctionDescriptions();
            // Only DeviceActionViewModel children are checked, so absent-action placeholders and
            // the End row are skipped.
            foreach (var child in Children.Select(i => i as DeviceActionViewModel).Where(i => i != null).ToList())
            {
                if(!(flatFunctionsList.ContainsKey(child.FunctionName)))
                {
                    results.Add(new SequenceValidationResult(eventNo, deviceRef, child.FunctionName, "Function not available"));
                    MarkAsInvalid(InvalidType.Invalid);
                    return false;
                }
            }
            return true;
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // Outside a validation run, a request for another device returns the cached state
            // without checking anything.
            if (validationDefinition == null || !validationDefinition.IsRunning)
            {
                if (deviceRef != null && deviceRef != DeviceReference.Device)
                {
                    return !IsInvalid;
                }
            }
            else if (validationDefinition.Devices.All(item =>
            {
                return item.DeviceReference != DeviceReference.Device;
            }))
            {
                return !IsInvalid;
            }
            // Flags are cleared before revalidating. The structure and indexes are rebuilt first
            // so children are checked against current positions.
            ClearInvalidFlag();
            _deviceSequence.BuildSequenceStructure();
            UpdateIndexes();

            if (!ValidateDeviceFunction(eventNo, DeviceReference.Device, results))
            {
                return false;
            }

            foreach (var child in Children)
            {
                // Every child is validated, even after one fails, so all problems are collected in
                // results.
                child.ValidateElement(eventNo, DeviceReference.Device, autoCorrect, results, validationDefinition);
            }
            if (Children.Any(item => item.IsModified))
            {
                MarkAsModified(this, ModifiedType.ChildModified);
            }
            if (Children.Any(item => item.IsInvalid))
            {
                MarkAsInvalid(InvalidType.ChildInvalid);
            }
            return !IsInvalid;
        }

        public FunctionActorCollection GetFunctionCollection()
        {
            // Channel 0 uses the core device's collection when the core device provides one. Other
            // channels, and core devices that do not, use the channel device's collection. Callers
            // need _device to be non-null.
            if (_device.Channel == 0)
            {
                var primaryControl = _device.CoreDevice as IGetFunctionCollection;
                if (primaryControl != null)
                {
                    return primaryControl.GetFunctionCollection();
                }
            }
            return _device.Device.GetFunctionCollection();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [device valid].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [device valid]; otherwise, <c>false</c>.
        /// </value>
        public bool DeviceValid
        {
            get { return _deviceValid; }
            set
            {
                _deviceValid = value;
                RaisePropertyChanged(() => DeviceValid);
            }
        }

        /// <summary>
        /// Set together with DeviceValid and true only when the device is valid and has a non-empty
        /// actuator name.
        /// </summary>
        public bool ShowActuator
        {
            get { return _showActuator; }
            set
            {
                _showActuator = value;
                RaisePropertyChanged(() => ShowActuator);
            }
        }

        /// <summary>
        /// Adds at most one entry per device reference, so repeated calls across elements for the
        /// same device do not add duplicates.
        /// </summary>
        public override void BuildDeviceTable(List<DeviceDefinition> deviceDefinitions)
        {
            if (deviceDefinitions.AsEnumerable().All(item => item.DeviceReference != _deviceSequence.DeviceReference))
            {
                if (_device != null)
                {
                    // The restore flags follow the device's default. RestoreParameters is true
                    // unless the default allows none, and FullRestore is true only when the
                    // default allows all.
                    deviceDefinitions.Add(new DeviceDefinition(null, _device)
                    {
                        DeviceName = Device,
                        Actuator = Actuator,
                        PostSequenceDeviceOptions = _device.Device.CanRestorePreSequenceState(), // controls are the options that are available, availableToRestore
                        RestoreParameters = _device.Device.DefaultRestorePreSequenceState() != PostSequenceRestoreTypes.AllowNone, // the current default .. usedToRestore
                        FullRestore = _device.Device.DefaultRestorePreSequenceState() == PostSequenceRestoreTypes.AllowAll, // usedToRestoreAll
                    });
                }
                else
                {
                    // An unresolved device still gets an entry with empty name and actuator, so
                    // the table lists it.
                    var definition = new DeviceDefinition(null, _deviceSequence.DeviceReference, "", "");
                    deviceDefinitions.Add(definition);
                }
            }
        }

        #endregion // ISequenceItem

        public override void MarkAsModified(SequenceElementBaseViewModel origin, ModifiedType modifiedType)
        {
            base.MarkAsModified(origin, modifiedType);

            // Name-tag and repeat changes move jump targets, so the structure and the index
            // displays are rebuilt.
            if (origin is DeviceNameTagActionViewModel || origin is DeviceRepeatActionViewModel)
            {
                _deviceSequence.BuildSequenceStructure();
                UpdateIndexes();
            }
            // A changed time-span parameter changes the sequence's run times.
            if (origin is TimeSpanDeviceActionParameterViewModel)
            {
                _deviceSequence.RecalculateRunTimes();
            }
        }

        public override void RemoveSelected()
        {
            RemoveDeviceActionCommand(false);
        }

        /// <summary>
        /// Points every repeat step that used oldTag at newTag and returns how many were changed,
        /// which is 0 when none used it.
        /// </summary>
        public int RenameNameTag(string newTag, string oldTag)
        {
            var count = 0;
            foreach (var repeatStep in Children.OfType<DeviceRepeatActionViewModel>().Where(item => item.NameTag == oldTag))
            {
                repeatStep.NameTag = newTag;
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Empty tags and the reserved End tag are rejected. Otherwise a tag is accepted when it is
        /// unused, or when its only definition is this same item.
        /// </summary>
        public bool VerifyNameTag(DeviceNameTagActionViewModel nameTagViewModel)
        {
            if (String.IsNullOrEmpty(nameTagViewModel.NameTag) || nameTagViewModel.NameTag == DeviceNameTagActionViewModel.END)
            {
                return false;
            }
            var found = _nameTagCollection.FindNameTag(nameTagViewModel.NameTag);
            if (found < 0)
            {
                return true;
            }
            // FindNameTag returns the defining index, so a duplicate defined at another index
            // fails.
            return found == IndexOf(nameTagViewModel);
        }

        public void RebuildNameTagCollection()
        {
            // Rebuilt from scratch, so removed or renamed tags never linger.
            _nameTagCollection.Clear();
            foreach (var nameTag in Children.Select(deviceActionBase => deviceActionBase as DeviceNameTagActionViewModel))
            {
                if (nameTag != null)
                {
                    _nameTagCollection.AddNameTag(IndexOf(nameTag), nameTag.NameTag);
                }
            }
        }

        /// <summary>
        /// Returns the name collection that NameTagCollection provides for the given index.
        /// </summary>
        public Dictionary<int, string> NameTagCollection(int index)
        {
            return _nameTagCollection.GetNameCollection(index);
        }

        public bool VerifyRepeatStep(DeviceRepeatActionViewModel repeatViewModel)
        {
            if (String.IsNullOrEmpty(repeatViewModel.NameTag))
            {
                return false;
            }
            // A non-empty End tag is always accepted. Any other tag is checked by the collection
            // against the step's own index.
            return _nameTagCollection.VerifyNameTag(IndexOf(repeatViewModel), repeatViewModel.NameTag) || repeatViewModel.NameTag == DeviceNameTagActionViewModel.END;
        }

        public bool VerifyRepeatSteps()
        {
            return Children.OfType<DeviceRepeatActionViewModel>().All(VerifyRepeatStep);
        }

        /// <summary>
        /// Replaces the saved repeat-step names. A null argument only clears them.
        /// </summary>
        private void StoreUsedNames(IEnumerable<DeviceRepeatActionViewModel> matches)
        {
            _replacedNamesDictionary.Clear();
            if (matches != null)
            {
                foreach (var match in matches)
                {
                    _replacedNamesDictionary.Add(match, match.NameTag);
                }
            }
        }

        /// <summary>
        /// Returns true to cancel the removal and false to let it go on. Before returning false,
        /// repeat steps that point at the removed tag are reset to End.
        /// </summary>
        private bool RemoveNameTagConnection(List<string> remainingRepeatTags, DeviceNameTagActionViewModel nameTagEvent, bool cut)
        {
            if (cut)
            {
                // In cut mode the saved names are cleared first, so they hold only the matches for
                // the name tag handled in this call.
                StoreUsedNames(null);
            }
            // A repeat step matches when it points at this name tag and at least one unselected
            // repeat step also points at it.
            var matches = Children.OfType<DeviceRepeatActionViewModel>().Where(item => item.NameTag == nameTagEvent.NameTag && remainingRepeatTags.Contains(item.NameTag)).ToList();
            if (matches.Count == 0)
            {
                return false;
            }
            // Warning you are about to reset all uses of this name tag
            if (cut)
            {
                // A cut resets the links without asking but saves them, so pasting the name tag
                // can restore them.
                StoreUsedNames(matches);
            }
            else
            {
                var result = MessageBox.Show($"The Name Tag {nameTagEvent.NameTag} is in use.{Environment.NewLine}" + $"All uses will be reset to {DeviceNameTagActionViewModel.END}{Environment.NewLine}Continue Yes / No", "Sequencer Error", MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);
                if (result != MessageBoxResult.Yes)
                {
                    // Declining cancels the whole removal, and no repeat step is changed.
                    return true;
                }
            }
            foreach (var repeatNameTag in matches)
            {
                repeatNameTag.NameTag = DeviceNameTagActionViewModel.END;
                // Each reset marks this element modified. Through the override, that also rebuilds
                // the structure and indexes.
                MarkAsModified(this, ModifiedType.Modified);
            }
            return false;
        }


        /// <summary>
        /// </summary>
        /// <returns>true if the selection was copied</returns>
        private bool CopySelection()
        {
            // The clipboard is cleared in both branches, so an earlier copy never survives a new
            // copy attempt.
            if (FirstSelectedItem is DeviceActionBaseViewModel)
            {
                DeviceActionClipboard.Instance().Clear();
                foreach (var item in SelectedItems)
                {
                    var child = item as DeviceActionBaseViewModel;
                    if (child != null)
                    {
                        // Only action view models are stored, so the End row in a selection is
                        // left out.
                        DeviceActionClipboard.Instance().StoreToClipboard(child.DeviceSequence as DeviceAction);
                    }
                }
                return true;
            }
            DeviceActionClipboard.Instance().Clear();
            return false;
        }

        public override void CutCmd()
        {
            if (CopySelection())
            {
                // Removal runs in cut mode only when something was copied.
                RemoveDeviceActionCommand(true);
            }
            // The clipboard has just changed, so whether it can be pasted here is recomputed.
            CanPaste = CanInsert && CanPasteClipboard(FunctionParameterDefinition.ValidationMethod.Correct);
        }

        public override void CopyCmd()
        {
            CopySelection();
            CanPaste = CanInsert && CanPasteClipboard(FunctionParameterDefinition.ValidationMethod.Correct);
        }

        public override void PasteCmd()
        {
            if (CanPaste)
            {
                var copiedItems = DeviceActionClipboard.Instance().GetPastableData();
                if (copiedItems.Any())
                {
                    List<string> newCopiedTags = new List<string>();
                    foreach (var copiedTag in copiedItems.OfType<DeviceNameTagAction>())
                    {
                        // Each pasted name tag is made unique against tags already present and
                        // against tags from this paste. Two pasted tags named T could, for
                        // example, come out as two different names.
                        var changedName = _nameTagCollection.MakeUniqueNameTag(copiedTag.Parameters.NameTag, newCopiedTags);
                        if (changedName != copiedTag.Parameters.NameTag)
                        {
                            // Repeat actions in the pasted data that pointed at the old name are
                            // moved to the new one, so pairs copied together stay linked.
                            foreach (var match in copiedItems.OfType<DeviceRepeatAction>().Where(item => item.Parameters.NameTag == copiedTag.Parameters.NameTag))
                            {
                                match.Parameters.NameTag = changedName;
                            }
                            copiedTag.Parameters.NameTag = changedName;
                        }
                        newCopiedTags.Add(changedName);
                    }
                    // Pasted actions are inserted before the first selected item, in clipboard
                    // order.
                    var n1 = IndexOf(FirstSelectedItem);
                    foreach (var deviceAction in copiedItems)
                    {
                        // Strict validation drops actions that do not fit this device, and the
                        // remaining ones are still pasted.
                        if (QuickValidate(deviceAction, FunctionParameterDefinition.ValidationMethod.Strict))
                        {
                            // if a repeat step and no front id in clipboard (want to move future tags back to here)
                            var repeatStep = deviceAction as DeviceRepeatAction;
                            if (repeatStep != null)
                            {
                                // A repeat step whose tag is neither in the collection for n1 nor
                                // defined by this paste has no target, so it is reset to End.
                                if (!NameTagCollection(n1).ContainsValue(repeatStep.Parameters.NameTag) && !newCopiedTags.Contains(repeatStep.Parameters.NameTag))
                                {
                                    repeatStep.Parameters.NameTag = DeviceNameTagAction.End;
                                }
                            }
                            // Add any replaced names back in
                            var nameTag = deviceAction as DeviceNameTagAction;
                            if (nameTag != null)
                            {
                                // After a cut, saved repeat steps that sit before the insertion
                                // point are pointed at the pasted name tag.
                                foreach (var repeatViewModel in _replacedNamesDictionary)
                                {
                                    var index = Children.IndexOf(repeatViewModel.Key);
                                    if (index >= 0 && index < n1)
                                    {
                                        repeatViewModel.Key.NameTag = nameTag.Parameters.NameTag;
                                    }
                                }
                                // Cleared after the first pasted name tag, so a later name tag in
                                // the same paste does not take these steps as well.
                                StoreUsedNames(null);
                            }
                            // Each insert goes before the child at n1, and n1 then moves past it.
                            // Pasting A and B at index 2 puts A at 2 and B at 3.
                            InsertAction(Children[n1], deviceAction);
                            ++n1;
                        }
                    }
                }
            }
        }
    }
}
