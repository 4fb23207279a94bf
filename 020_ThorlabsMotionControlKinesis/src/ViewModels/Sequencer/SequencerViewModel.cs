/*
 * Presents one sequence to the UI: it wraps a lazily created Sequencer model, a SequenceViewModel
 * tree used for editing, a RunningSequenceViewModel that tracks run state, an overview, and a
 * context menu with run, stop, pause, resume, save, save-as and close entries. Loading, creating,
 * saving, reloading and device replacement all go through the Sequencer first. The resulting model
 * is then copied into the SequenceViewModel with SetSequence, and the overview is rebuilt. Running
 * goes through RunSequence, which checks device availability with the owner, offers repair through
 * RepairSequenceFactory and validates before starting. Run state changes return through
 * SequencerRunStateChanged, which toggles menu entries and marks devices busy or free with the
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.IO;
using Microsoft.Win32;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;


namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    using Sequencer = Model.Sequencer.Sequencer;
    public class SequencerViewModel : ObservableObject, IDisposable, ITopLevelSequeneceItem
    {
        # region Constructors / deconstructor

        /// <summary>
        /// Identity of this instance, created once per view model; the owner removes the sequence
        /// by this value in RemoveSequence and receives it back through UpdateRunningState events.
        /// </summary>
        internal Guid SequenceID { get; } = Guid.NewGuid();

        public SequencerViewModel(ISequenceOwner parent, string name, string path)
        {
            // The SequenceViewModel must exist before SequenceName and SequencePath are assigned
            // below, because both property setters forward to it.
            _parent = parent;
            _sequenceViewModel = new SequenceViewModel(_parent, null, this);
            _sequenceViewModel.DevicesUpdated += Devices_DevicesUpdated;
            // The overview is built from the sequence now held by the SequenceViewModel; later
            // loads and edits replace it with a fresh instance rather than updating this one.
            _overviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
            IsOpen = false;
            SequenceName = name;
            SequencePath = path;
            // The menu is built after the name and path are set, so its text and tooltips pick
            // them up; with a null path the ToolTip property yields "Unsaved".
            MenuViewModel menu = new MenuViewModel() { MenuText = SequenceName, ToolTip = ToolTip, IsEnabled = true };

            // The children are added in a fixed order (Run 0, Stop 1, Pause 2, Resume 3, Save 4,
            // Save As 5, Close 6), and EnableMenus and UpdateMenus address them by those indices,
            // so inserting or reordering an entry here shifts both.
            MenuViewModel runMenu = new MenuViewModel() { MenuText = "Run", ToolTip = "Run Sequence: " + SequenceName, IsEnabled = true, Command = ClickRunSequenceCommand };
            menu.Children.Add(runMenu);

            // Stop, Pause and Resume start disabled and collapsed; EnableMenus reveals them once
            // SequencerRunStateChanged reports a non-idle state.
            MenuViewModel stopMenu = new MenuViewModel() { MenuText = "Stop", ToolTip = "Stop Sequence: " + SequenceName, IsEnabled = false, Command = ClickStopSequenceCommand, Visibility = Visibility.Collapsed };
            menu.Children.Add(stopMenu);

            MenuViewModel pauseMenu = new MenuViewModel() { MenuText = "Pause", ToolTip = "Pause Sequence: " + SequenceName, IsEnabled = false, Command = ClickPauseSequenceCommand, Visibility = Visibility.Collapsed };
            menu.Children.Add(pauseMenu);

            MenuViewModel resumeMenu = new MenuViewModel() { MenuText = "Resume", ToolTip = "Resume Sequence: " + SequenceName, IsEnabled = false, Command = ClickResumeSequenceCommand, Visibility = Visibility.Collapsed };
            menu.Children.Add(resumeMenu);

            MenuViewModel saveMenu = new MenuViewModel() { MenuText = "Save", ToolTip = "Save Sequence: " + ToolTip, IsEnabled = true, Command = ClickSaveSequenceCommand };
            menu.Children.Add(saveMenu);

            MenuViewModel saveAsMenu = new MenuViewModel() { MenuText = "Save As", ToolTip = "Save Sequence: " + ToolTip, IsEnabled = true, Command = ClickSaveAsSequenceCommand };
            menu.Children.Add(saveAsMenu);

            MenuViewModel closeMenu = new MenuViewModel() { MenuText = "Close", ToolTip = "Close Sequence: " + SequenceName, IsEnabled = true, Command = ClickRemoveSequenceCommand };
            menu.Children.Add(closeMenu);

            Menus = menu;
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the sequencer is disposed at most once through this
            // path.
            if (disposed) return;

            // The sequencer is only disposed if it was ever created through the lazy Sequencer
            // getter; the finalizer path also reaches this call.
            _sequencer?.Dispose();

            // Indicate that the instance has been disposed.
            disposed = true;

            if (disposing)
            {
                // Call SuppressFinalize in case a subclass implements a finalizer.
                GC.SuppressFinalize(this);
            }
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // Guard repeated here so an already disposed instance skips the call entirely.
            if (disposed)
                return;

            Dispose(disposing: true);
        }

        ~SequencerViewModel()
        {
            // Runs with disposing false, so SuppressFinalize is not called from the finalizer.
            Dispose(disposing: false);
        }

        #endregion

        # region Public Properties

        /// <summary>
        /// Created lazily on first access, and the RunStateChanged subscription and Connect happen
        /// only at that moment; after CloseSequencer sets the field to null, the next access builds
        /// a new Sequencer and wires the running view model again.
        /// </summary>
        public Sequencer Sequencer 
        {
            get
            {
                if (_sequencer == null)
                {
                    _sequencer = new Sequencer();
                    // The running view model is a readonly field initialised at construction, so
                    // it already exists when the sequencer is first created here.
                    _runningSequenceViewModel.RunStateChanged += SequencerRunStateChanged;
                    _runningSequenceViewModel.Connect(_sequencer.SequenceData);
                    _runningSequenceViewModel.SequenceName = SequenceName;
                    _runningSequenceViewModel.SequencePath = SequencePath; 
                }
                return _sequencer;
            } 
        }

        public IPauseSequenceFactory PauseSequenceFactory { get; set; }
        public IRepairSequenceFactory RepairSequenceFactory { get; set; }

        public RunningSequenceViewModel RunningSequenceViewModel
        {
            get { return _runningSequenceViewModel; }
        }

        public SequenceViewModel SequenceViewModel
        {
            get { return _sequenceViewModel; }
        }

        // Searches the order tree for the node indicated
        // level = 0 search for the node
        // level = 1 search for the parent of the required node
        // level = -1 search for the first selected item
        private SequenceElementViewModel GetViewModel(SequenceElementViewModel sourceViewModel, int level)
        {
            // Returns null for a null source, for a level other than 0, 1 or -1 (retViewModel
            // stays null), or when the found node is the source itself at level 1 or -1.
            if (sourceViewModel == null)
                return null;            // Cannot search a null view model

            SequenceElementViewModel retViewModel = null;

            switch (level)
            {
                case 0:                     // Find the view model
                    retViewModel = sourceViewModel;
                    break;
                case 1:                     // Return the parent of the sourceViewModel
                    retViewModel = sourceViewModel.Parent;
                    break;
                case -1:                    // Search for the first selected item
                    retViewModel = sourceViewModel.FirstSelectedItem;
                    break;
            }
            if (retViewModel == null)
                return null;                                // Parent not found

            // The sequence root has nothing to display, so it is swapped for element 0 of its
            // event collection, the header item; e.g. level 1 on a top-level step returns the
            // header, not the root.
            if(retViewModel is SequenceViewModel)                   // There is no model to display for the sequence
                retViewModel = (retViewModel as SequenceViewModel).SequenceEventsCollection[0];     // Set to SequenceHeaderViewModel

            // At level 0 the source itself is the expected answer, so only levels 1 and -1 treat a
            // self match as "not found".
            if ((level != 0) && (retViewModel == sourceViewModel))  // Indicated node found but it is the same as the source view model
                return null;

            return retViewModel;                                    // Return this view model
        }

        public void SetSelectedTreeItem(SequenceElementViewModel selectedTreeItem)
        {
            // The public overload always passes false for the selected flag; the property setter
            // passes true.
            SetSelectedTreeItem(selectedTreeItem, false);
        }
                
        private void SetSelectedTreeItem(SequenceElementViewModel selectedTreeItem, bool selected)
        {
            // Selecting the sequence root redirects to its first element, the header, the same
            // substitution GetViewModel makes.
            if (selectedTreeItem == SequenceViewModel && SequenceViewModel != null)
                selectedTreeItem = SequenceViewModel.SequenceEventsCollection[0];

            // Nothing changes when the item is already selected or cannot be viewed, which also
            // stops re-entrant selection events from looping.
            if (selectedTreeItem != SelectedTreeItem && selectedTreeItem.CanView)
            {
                // Resolves the current selection through GetViewModel at level 0, which maps a
                // stored root to its header, then clears IsSelected on it before the new item is
                // stored.
                _selectedTreeItem = GetViewModel(_selectedTreeItem, 0);
                if (_selectedTreeItem != null)
                    _selectedTreeItem.IsSelected = false;
                _selectedTreeItem = selectedTreeItem;
                RaisePropertyChanged(() => SelectedTreeItem);
                // Property change is raised before the new item is told to select itself, so
                // bindings already see the new SelectedTreeItem when SelectItem runs.
                _selectedTreeItem?.SelectItem(false);
                if (SequenceViewModel != null)
                {
                    // The top-level flag is true only when the header item is selected.
                    SequenceViewModel.IsTopLevelSelected = _selectedTreeItem is SequenceHeaderViewModel;
                }
            }
        }

        /// <summary>
        /// Called when a node's selection changes; the child's SelectedItem is taken as the new
        /// tree selection only when the node itself is not selected and is not the sequence root.
        /// </summary>
        public void SelectedItemChanged(SequenceElementViewModel selectedItemViewModel)
        {
            // Cascade up to the parent, if top level, set the selected item to the first item
            if (selectedItemViewModel.SelectedItem != null && !selectedItemViewModel.IsSelected)
            {
                if (selectedItemViewModel != SequenceViewModel)              // if not top level
                    SetSelectedTreeItem(selectedItemViewModel.SelectedItem);
            }
        }

        public SequenceElementViewModel SelectedTreeItem
        {
            get { return _selectedTreeItem; }
            // Null assignments from bindings are ignored, so the selection can only be replaced,
            // never cleared, through this setter.
            set
            {
                // Only allow setting of this property within this ViewModel
                if (value != null)
                    SetSelectedTreeItem(value, true); 
            }
        }

        public SequenceOverviewViewModel OverviewViewModel
        {
            get { return _overviewViewModel; }
            // Setter raises PropertyChanged so views rebind when a rebuilt overview is assigned by
            // load, edit, repair or device updates.
            set
            {
                _overviewViewModel = value;
                RaisePropertyChanged(() => OverviewViewModel);
            }
        }

        # endregion

        # region Public Commands

        public ICommand ClickStepForwardSequenceCommand
        {
            // Every command is created on first read and cached in its backing field, so repeated
            // binding reads return the same RelayCommand.
            get { return _getStepForwardSequenceCommand ?? (_getStepForwardSequenceCommand = new RelayCommand(StepForward)); }
        }

        public ICommand ClickStepBackSequenceCommand
        {
            get { return _getStepBackSequenceCommand ?? (_getStepBackSequenceCommand = new RelayCommand(StepBack)); }
        }

        public ICommand ClickRemoveSequenceCommand
        {
            get { return _getRemoveSequenceCommand ?? (_getRemoveSequenceCommand = new RelayCommand(RemoveSequence)); }
        }

        public ICommand ClickRunSequenceCommand
        {
            // Menu Run maps here; RunSequenceInternal resets run options before starting, unlike
            // the options command below.
            get { return _getRunSequenceCommand ?? (_getRunSequenceCommand = new RelayCommand(RunSequenceInternal)); }
        }

        public ICommand ClickRunSequenceOptionsCommand
        {
            get { return _getRunSequenceOptionsCommand ?? (_getRunSequenceOptionsCommand = new RelayCommand(RunSequenceOptionsInternal)); }
        }

        public ICommand ClickEditSequenceCommand
        {
            get { return _getEditSequenceCommand ?? (_getEditSequenceCommand = new RelayCommand(EditSequence)); }
        }

        public ICommand ClickPauseSequenceCommand
        {
            get { return _getPauseSequenceCommand ?? (_getPauseSequenceCommand = new RelayCommand(PauseSequence)); }
        }

        public ICommand ClickResumeSequenceCommand
        {
            get { return _getResumeSequenceCommand ?? (_getResumeSequenceCommand = new RelayCommand(ResumeSequence)); }
        }

        public ICommand ClickStopSequenceCommand
        {
            get { return _getStopSequenceCommand ?? (_getStopSequenceCommand = new RelayCommand(StopSequence)); }
        }

        public ICommand ClickSaveSequenceCommand
        {
            get { return _getSaveSequenceCommand ?? (_getSaveSequenceCommand = new RelayCommand(SaveSequenceCmd)); }
        }

        public ICommand ClickSaveAsSequenceCommand
        {
            get { return _getSaveAsSequenceCommand ?? (_getSaveAsSequenceCommand = new RelayCommand(SaveAsSequenceCmd)); }
        }

        # endregion

        # region Public Methods

        private string ToolTip
        {
            get
            {
                // Falls back to "Unsaved" when no path has been set; used in the Save and Save As
                // tooltips.
                return SequencePath ?? "Unsaved";
            }
        }

        public string SequenceName
        {
            // Name and path are not stored here; both live on the SequenceViewModel, and these
            // setters add change notification for this view model.
            get { return SequenceViewModel.SequenceName; }
            set
            {
                SequenceViewModel.SequenceName = value;
                RaisePropertyChanged(() => SequenceName);
            }
        }

        public string SequencePath
        {
            get { return SequenceViewModel.SequencePath; }
            set
            {
                SequenceViewModel.SequencePath = value;
                RaisePropertyChanged(() => SequencePath);
            } 
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        public MenuViewModel Menus
        {
            get { return _menus; }
            set
            {
                _menus = value;
                RaisePropertyChanged(() => Menus);
            }
        }

        /// <summary>
        /// Closing is refused while the run state is running or paused; otherwise unsaved changes
        /// are offered for saving first.
        /// </summary>
        private void RemoveSequence()
        {
            if (_runningSequenceViewModel.Running || _runningSequenceViewModel.RunPaused)
            {
                MessageBox.Show("Cannot close a sequence whilst it is running or paused.", "Close Sequence", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (_sequenceViewModel.IsModified)
            {
                MessageBoxResult result = MessageBox.Show("Sequence has unsaved modifications."+Environment.NewLine+"Do you wish to save changes before closing", "Close Sequence",MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                switch (result)
                { 
                    case MessageBoxResult.No:                               // remove sequence
                        break;
                    case MessageBoxResult.Yes:                              // try to save, exit if error
                        // A Yes answer whose save fails or is cancelled in the file dialog keeps
                        // the sequence open.
                        if (!SaveSequence())
                            return;
                        break;
                    case MessageBoxResult.Cancel:                           // Exit
                        return;
                }
            }
            // The owner removes the sequence by its identifier; this method does not dispose or
            // stop anything itself.
            _parent.RemoveSequence(SequenceID);
        }

        /// <summary>
        /// Stops a running sequence, detaches the running view model, closes and releases the
        /// Sequencer, then clears the view model to an empty Sequence; the next Sequencer access
        /// creates a fresh model and resubscribes.
        /// </summary>
        public void CloseSequencer()
        {
            if (_runningSequenceViewModel.Running)
            {
                Sequencer.StopSequence();
            }
            _runningSequenceViewModel.RunStateChanged -= SequencerRunStateChanged;
            _runningSequenceViewModel.Disconnect();
            Sequencer.CloseSequencer();
            _sequencer = null;

            SequenceViewModel.SetSequence(new Sequence());
        }
     
        /// <summary>
        /// Any device change from the SequenceViewModel rebuilds the overview from the current
        /// sequence.
        /// </summary>
        private void Devices_DevicesUpdated(object sender, EventArgs e)
        {
            OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
        }

        /// <summary>
        /// Reloads the model against the owner's current devices; on success the view model is
        /// refreshed and validated but not marked modified, and showValidationResult controls
        /// whether reports are displayed.
        /// </summary>
        public bool Reload(bool showValidationResult)
        {
            if (Sequencer.Reload(_parent.AvailableDevices()))
            {
                SequenceViewModel.SetSequence(Sequencer.Sequence);
                ValidateSequence(false, showValidationResult);
                OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Actuator and device replacement follow the same steps: replace in the model, copy it
        /// into the view model, mark it modified so closing prompts to save, validate with reports
        /// shown, and rebuild the overview.
        /// </summary>
        public bool ReplaceDeviceActuator(DeviceReference deviceRef, string actuator)
        {
            // The validation result is not used in the return value; true means only that the
            // model accepted the replacement.
            if (Sequencer.ReplaceDeviceActuator(_parent.AvailableDevices(), deviceRef, actuator))
            {
                SequenceViewModel.SetSequence(Sequencer.Sequence);
                SequenceViewModel.MarkAsModified(SequenceViewModel, SequenceElementBaseViewModel.ModifiedType.Modified);
                ValidateSequence(false, true);
                OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                return true;
            }
            return false;
        }

        public bool ReplaceDevice(DeviceReference deviceRef, DeviceDefinition deviceDefinition)
        {
            if (Sequencer.ReplaceDevice(_parent.AvailableDevices(), deviceRef, deviceDefinition))
            {
                SequenceViewModel.SetSequence(Sequencer.Sequence);
                SequenceViewModel.MarkAsModified(SequenceViewModel, SequenceElementBaseViewModel.ModifiedType.Modified);
                ValidateSequence(false, true);
                OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the single replacements, the result here is the validation outcome, so
        /// RunSequence stops when validation after a repair fails.
        /// </summary>
        public bool ReplaceDevices(Dictionary<DeviceDefinition, DeviceDefinition> replacements) 
        {
            if (Sequencer.ReplaceDevices(_parent.AvailableDevices(), replacements))
            {
                SequenceViewModel.SetSequence(Sequencer.Sequence);
                SequenceViewModel.MarkAsModified(SequenceViewModel, SequenceElementBaseViewModel.ModifiedType.Modified);
                OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                return ValidateSequence(false, true);
            } 
            return false;
        }

        /// <summary>
        /// The owner performs the edit; the overview is rebuilt afterwards because the sequence
        /// content may have changed.
        /// </summary>
        private void EditSequence()
        {
            _parent.EditSequence(this);
            OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
        }

        private void RunSequenceInternal()
        {
            // Running is blocked while the step count exceeds the maximum, with the same check and
            // message used by the options run and saving.
            if (SequenceViewModel.TotalStepCountError)
            {
                MessageBox.Show("Maximum number of sequence steps exceeded" + Environment.NewLine + "Reduce the number of repeat steps", "Run Sequence Error");
                return;
            }
            // Run options are rebuilt with false before a plain run, while the options path relies
            // on whatever the owner's dialog sets.
            Sequencer.Sequence.MakeRunOptions(false);
            RunSequence();
        }

        private void RunSequenceOptionsInternal()
        {
            if (SequenceViewModel.TotalStepCountError)
            {
                MessageBox.Show("Maximum number of sequence steps exceeded" + Environment.NewLine + "Reduce the number of repeat steps", "Run Sequence Error");
                return;
            }

            // The owner's run-options dialog decides whether to run; a false result starts
            // nothing.
            if (_parent.RunSequenceOptions(this))
                RunSequence();
        }

        /// <summary>
        /// The order of checks matters: an empty device list aborts at once, missing devices go
        /// through repair, and validation runs last in running mode, which limits the device check
        /// to run-enabled devices.
        /// </summary>
        public void RunSequence()
        {
            var deviceCollection = _parent.AvailableDevices();
            if (deviceCollection.Count == 0)
            {
                MessageBox.Show("No devices are available for this sequence", "Run Sequence Error");
                return;
            }
            // Check for unavailable or busy devices and find a suitable replacement. 
            // 1) Check device is available
            // 2) Check if device is busy
            var workingDevices = Sequencer.Sequence.RunEnabledDefinitions();
            // Required devices whose reference is not in the owner's collection; the bool value is
            // shown later as "Busy" when true and "Unavailable" when false.
            Dictionary<DeviceDefinition, bool> invalidDevices = workingDevices.Where(item => !deviceCollection.ContainsKey(item.Key.DeviceReference)).ToDictionary(item => item.Key, item => item.Value);
            if (invalidDevices.Count > 0)
            {
                List<DeviceDefinition> requiredList = workingDevices.Select(item => item.Key).ToList();
                // Candidates are loaded devices that no required definition already references,
                // wrapped as new definitions; e.g. needing A and B with A and C loaded gives
                // invalid {B} and available {C}.
                List<DeviceDefinition> availableList = deviceCollection.Where(availableDevice => !requiredList.Exists(item => item.DeviceReference == availableDevice.Key)).Select(availableDevice => new DeviceDefinition(null, availableDevice.Value)).ToList();
                Dictionary<DeviceDefinition, DeviceDefinition> replacementSolutions;
                bool updateFile;

                // The factory fills the replacement map and the updateFile flag through out
                // parameters; both are only read after a result other than Cancelled or
                // Unsolvable.
                RepairSequenceViewModel.RepairResults repair = RepairSequenceFactory.RepairSequence(invalidDevices.Select(item => item.Key).ToList(), availableList, out replacementSolutions, out updateFile);

                switch (repair)
                {
                    case RepairSequenceViewModel.RepairResults.Cancelled:       // Cancel pressed
                        return;
                    case RepairSequenceViewModel.RepairResults.Unsolvable:      // Cannot satisfy all the devices
                        string message = "The following Devices are not available:";
                        message = invalidDevices.Aggregate(message, (i, j) => i + Environment.NewLine + j.Key + ": " + (j.Value ? "Busy" : "Unavailable"));
                        MessageBox.Show(message + Environment.NewLine + "They may not be loaded or may be running as part of another sequence", "Run Sequence Error");
                        return;
                    case RepairSequenceViewModel.RepairResults.AutoSolved:      // Solution found but not for all devices
                        // Automatic replacements are listed as "old ==> new" lines and need OK
                        // before they are applied; Cancel abandons the run.
                        if (MessageBox.Show(replacementSolutions.Aggregate("The following Devices are not available and will be replaced:", (i, j) => i + Environment.NewLine + j.Key + " ==> " + j.Value) + Environment.NewLine + "Press OK to accept changes", "Run Sequence Warning", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            return;
                        break;
                    case RepairSequenceViewModel.RepairResults.ManualSolved:    // All devices available and solved
                        break;
                }
                // Replacements are applied through ReplaceDevices, which also validates; a failure
                // abandons the run before anything starts.
                if (!ReplaceDevices(replacementSolutions))
                    return;
                // The repaired sequence is saved only when the repair asked for it, and the save
                // result does not stop the run.
                if (updateFile)
                    SaveSequence();
            }

            if (!ValidateSequence(true,true))                 // Validate device availability before running
                return;
            
            // The owner's full device collection is passed, not only the devices the sequence
            // uses.
            Sequencer.RunSequence(SequenceName, deviceCollection);
        }

        /// <summary>
        /// Returns false when any checked device is not present or has a different current
        /// actuator; the device list is limited to run-enabled devices only when validating for a
        /// run and run options exist.
        /// </summary>
        private bool ValidateDevices(SequenceValidationDefinition validationDefinition, bool showReport)
        {
            StringBuilder message = new StringBuilder("The sequence has the following errors:" + Environment.NewLine);
            // Despite its name, this flag becomes true when an error is found, and true leads to
            // the false return below.
            bool devicesValid = false;
            validationDefinition.Devices = validationDefinition.IsRunning && Sequencer.Sequence.WorkingRunOptions != null ? Sequencer.Sequence.Devices.Definitions.Where(item => Sequencer.Sequence.WorkingRunOptions.IsDeviceEnabled(item)).ToList() : Sequencer.Sequence.Devices.Definitions;
            foreach (DeviceDefinition device in validationDefinition.Devices)
            {
                if (device.IsValid == DeviceDefinition.DeviceValidTypes.Invalid)
                {
                    message.AppendFormat("Device {0} {1} is not present", device.DeviceReference, device.DeviceName);
                    message.Append(Environment.NewLine);
                    devicesValid = true;
                }
                if (device.IsValid == DeviceDefinition.DeviceValidTypes.InvalidActuator)
                {
                    message.AppendFormat("{0} is not the current actuator for device {1} {2}", device.Actuator, device.DeviceReference, device.DeviceName);
                    message.Append(Environment.NewLine);
                    devicesValid = true;
                }
            }
            if (devicesValid)
            {
                // The report goes to the owner only when requested; the result is false either
                // way.
                if (showReport)
                    _parent.ShowSequenceValidationResults(message.ToString(), "Sequence Errors Detected", false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validation runs in two passes: device checks first, then element validation; on issues
        /// the owner is asked whether to auto correct, and the second pass passes true for the
        /// third argument.
        /// </summary>
        public bool ValidateSequence(bool running=false, bool showReport=true)
        {
            SequenceValidationDefinition validationDefinition = new SequenceValidationDefinition(running);
            if (!ValidateDevices(validationDefinition,showReport))
                return false;
            
            List<SequenceValidationResult> validationResults = new List<SequenceValidationResult>();
            // One results collection is reused for both passes, so UpdateResults after each pass
            // shows only that pass's results.
            ValidationResultsCollectionViewModel validationResultsCollection = new ValidationResultsCollectionViewModel(SequenceName, validationResults);
            List<ValidationResultsCollectionViewModel> collections = new List<ValidationResultsCollectionViewModel>() { validationResultsCollection };

            if (!SequenceViewModel.ValidateElement(0, null, false, validationResults, validationDefinition))
            {
                validationResultsCollection.UpdateResults(validationResults);
                // A false answer from the owner's dialog, meaning the correction offer was
                // declined, ends validation as failed.
                if (!_parent.ShowSequenceValidationResults(collections, "Validation Issues Exist" + Environment.NewLine + "Attempt to auto correct errors", true))
                    return false;
                // Check for issues
                validationResults.Clear();
                if (!SequenceViewModel.ValidateElement(0, null, true, validationResults, validationDefinition))
                {
                    validationResultsCollection.UpdateResults(validationResults);
                    _parent.ShowSequenceValidationResults(collections, "Validation Issues Exist" + Environment.NewLine + "Could not auto correct", false);
                    return false;
                }
                validationResultsCollection.UpdateResults(validationResults);
                _parent.ShowSequenceValidationResults(collections, "Validation Issues Corrected" + Environment.NewLine + "The following changes have been made", false);
                // Returns true after corrections even though the first pass failed, so callers
                // such as RunSequence continue.
                return true;
            }
            return true;
        }
    
        /// <summary>
        /// Pause, resume, stop and stepping all act only when the running view model reports a run;
        /// pause also requires not already paused, and resume requires paused.
        /// </summary>
        public void PauseSequence()
        {
            if (_runningSequenceViewModel.Running && !_runningSequenceViewModel.RunPaused)
            {
                Sequencer.PauseSequence();
            }
        }

        public void ResumeSequence()
        {
            if (_runningSequenceViewModel.Running && _runningSequenceViewModel.RunPaused)
            {
                Sequencer.ResumeSequence();
            }
        }

        public void StopSequence()
        {
            if (_runningSequenceViewModel.Running)
            {
                Sequencer.StopSequence();
            }
        }

        public void StepForward()
        {
            if (_runningSequenceViewModel.Running)
            {
                Sequencer.StepForward();
            }
        }

        public void StepBack()
        {
            if (_runningSequenceViewModel.Running)
            {
                Sequencer.StepBack();
            }
        }

   
        # endregion

        # region File Methods

        /// <summary>
        /// The model's result is returned, but the view model is refreshed and the modified flag
        /// cleared even when that result is false; exceptions are logged and reported as false.
        /// </summary>
        public bool CreateSequence(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            try
            {
                bool retVal = Sequencer.CreateSequence(deviceCollection);

                // Copy the sequence model into the view model
                SequenceViewModel.SetSequence(Sequencer.Sequence);
                _sequenceViewModel.ClearModifiedFlag();
                OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                return retVal;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.EventCategoryId.CategoryApplicationError, Logging.EventCode.EventSequences), "CreateSequence", e);
                return false;
            }
        }
        
        /// <summary>
        /// On success the name is taken from the file name without extension, e.g. "Scan1.sequence"
        /// becomes "Scan1", and the path is stored before UpdateMenus so the menu shows both.
        /// </summary>
        public bool OpenSequence(string path, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            try
            {
                if (Sequencer.OpenSequence(deviceCollection, path))
                {
                    SequenceName = Path.GetFileNameWithoutExtension(path);
                    SequencePath = path;
                    UpdateMenus();
                    // Copy the sequence model into the view model
                    SequenceViewModel.SetSequence(Sequencer.Sequence);
                    SequenceViewModel.ClearModifiedFlag();
                    // Validation runs with reports shown, and its result does not change the true
                    // return.
                    ValidateSequence(false, true);
                    OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.EventCategoryId.CategoryApplicationError, Logging.EventCode.EventSequences), "OpenSequence", e);
                return false;
            }
        }

        /// <summary>
        /// Loads from an in-memory XML sequence; the current name and path are kept and only the
        /// menus, view model, validation and overview are refreshed.
        /// </summary>
        public bool OpenSequence(Model.Sequencer.XML.SequenceXML sequence, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            try
            {
                if (Sequencer.OpenSequence(sequence, deviceCollection))
                {
                    UpdateMenus();
                    // Copy the sequence model into the view model
                    SequenceViewModel.SetSequence(Sequencer.Sequence);
                    SequenceViewModel.ClearModifiedFlag();
                    ValidateSequence(false, true);
                    OverviewViewModel = new SequenceOverviewViewModel(_sequenceViewModel.Sequence);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Logging.EventCategoryId.CategoryApplicationError, Logging.EventCode.EventSequences), "OpenSequence", e);
                return false;
            }
        }

        /// <summary>
        /// Reads the backing field directly rather than the lazy property, so no new Sequencer is
        /// created here.
        /// </summary>
        public Model.Sequencer.XML.SequenceXML CopySequenceXML()
        {
            return new Model.Sequencer.XML.SequenceXML(_sequencer.Sequence);
        }

        private void SaveAsSequenceCmd()
        {
            // The "AS" option forces the file dialog even when a path is already known; an empty
            // option reuses the stored path.
            SaveSequence("AS");
        }

        private void SaveSequenceCmd()
        {
            SaveSequence("");
        }
        
        public bool SaveSequence()
        {
            return SaveSequence("");
        }

        /// <summary>
        /// Blocks saving over the step limit, ensures the user directory exists, picks the target
        /// path, checks the name with the owner, then saves and updates name, path and menus.
        /// </summary>
        private bool SaveSequence(string options)
        {
            if (SequenceViewModel.TotalStepCountError)
            {
                MessageBox.Show("Maximum number of sequence steps exceeded" + Environment.NewLine + "Reduce the number of repeat steps", "Save Sequence Error");
                return false;
            }

            // Create the user path if necessary
            string userPath = App.UserPath;
            if (!Directory.Exists(userPath))
            {
                try
                {
                    // Any failure to create the directory aborts the save with a message, and
                    // existence is checked again in case creation did not take effect.
                    Directory.CreateDirectory(userPath);
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + userPath + "\" - Access is restricted", "Save Sequence Error");
                    return false;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Unable to create directory \"" + userPath + "\" - " + e.Message, "Save Sequence Error");
                    return false;
                }
                if (!Directory.Exists(userPath))
                {
                    MessageBox.Show("Unable to create directory \"" + userPath + "\"", "Save Sequence Error");
                    return false;
                }
            }
            string path;
            // The dialog is shown when no path has been stored yet or Save As was chosen;
            // cancelling it returns false, which RemoveSequence treats as "keep open".
            if ((string.IsNullOrEmpty(SequencePath)) || (options == "AS"))
            {
                SaveFileDialog fileDialog = new SaveFileDialog()
                {
                    CheckPathExists = true,
                    CheckFileExists = false,
                    FileName = string.IsNullOrEmpty(SequencePath)?"Sequence":SequencePath,
                    DefaultExt = ".Sequence",
                    Filter = "Kinesis Sequence (.sequence)|*.sequence",
                    InitialDirectory = userPath
                };

                if (fileDialog.ShowDialog() != true)
                {
                    return false;
                }
                path = fileDialog.FileName;
            }
            else
            {
                path = SequencePath;
            }
            // The owner checks that the chosen path is unique for this name; a clash stops the
            // save before anything is written.
            if (!_parent.IsUniqueName(path, SequenceName))
            {
                MessageBox.Show("Sequence " + SequenceName + " already exists, please select another name", "Save Sequence Error");
                return false;
            }

            if (Sequencer.SaveSequence(path))
            {
                // After a successful write the modified flag is cleared and the sequence
                // validated, with reports shown and the result not used.
                SequenceViewModel.ClearModifiedFlag();
                ValidateSequence(false, true);
                // The new name comes from the saved file name, made unique by the owner against
                // the current name.
                SequenceName = _parent.MakeUniqueName(Path.GetFileNameWithoutExtension(path), SequenceName);
                _parent.SequenceSaved(path);
                SequencePath = path;
                // Runs after the path and name are updated, so menu text and save tooltips reflect
                // the saved file.
                UpdateMenus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps run state to the menu entries by index: when idle only Run, Save, Save As and Close
        /// show; when running Stop shows, plus Pause when not paused or Resume when paused.
        /// </summary>
        private void EnableMenus(bool running, bool paused)
        {
            Menus.Children[0].IsEnabled = !running; Menus.Children[0].Visibility = running ? Visibility.Collapsed : Visibility.Visible;
            Menus.Children[1].IsEnabled = running; Menus.Children[1].Visibility = !running ? Visibility.Collapsed : Visibility.Visible;
            // E.g. running true, paused false: Pause is enabled and visible, while Resume on the
            // next line is collapsed.
            Menus.Children[2].IsEnabled = (running) && (!paused); Menus.Children[2].Visibility = (running) && (!paused) ? Visibility.Visible : Visibility.Collapsed;
            Menus.Children[3].IsEnabled = (running) && (paused); Menus.Children[3].Visibility = (running) && (paused) ? Visibility.Visible : Visibility.Collapsed;
            Menus.Children[4].IsEnabled = !running; Menus.Children[4].Visibility = running ? Visibility.Collapsed : Visibility.Visible;
            Menus.Children[5].IsEnabled = !running; Menus.Children[5].Visibility = running ? Visibility.Collapsed : Visibility.Visible;
            Menus.Children[6].IsEnabled = !running; Menus.Children[6].Visibility = running ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateMenus()
        {
            Menus.MenuText = SequenceName;
            // The parent tooltip is the raw path, which stays null for an unsaved sequence, while
            // the child save tooltips use ToolTip and show "Unsaved".
            Menus.ToolTip = SequencePath;
            Menus.Children[0].ToolTip = "Run Sequence: " + SequenceName;
            Menus.Children[1].ToolTip = "Stop Sequence: " + SequenceName;
            Menus.Children[2].ToolTip = "Pause Sequence: " + SequenceName;
            Menus.Children[3].ToolTip = "Resume Sequence: " + SequenceName;
            Menus.Children[4].ToolTip = "Save Sequence: " + ToolTip;
            Menus.Children[5].ToolTip = "Save Sequence: " + ToolTip;
            Menus.Children[6].ToolTip = "Close Sequence: " + SequenceName;
        }

        /// <summary>
        /// Both overloads go through the lazy Sequencer property, so calling them creates the
        /// sequencer if it does not exist yet.
        /// </summary>
        public bool UsesDevice(DeviceReference deviceRef) 
        {
            return Sequencer.UsesDevice(deviceRef);
        }

        public bool UsesDevice(string serialNo)
        {
            return Sequencer.UsesDevice(serialNo);
        }

        #endregion

        # region Sequencer Event Handlers

        /// <summary>
        /// Acts only when the running state itself changed; any state other than Idle counts as
        /// running, including Paused.
        /// </summary>
        void SequencerRunStateChanged(object sender, SequencerData.RunEventArgs runEventArgs)
        {
            if (runEventArgs.RunningStateChanged)
            {
                bool running = (runEventArgs.RunningState != SequencerData.RunningState.Idle);
                EnableMenus(running, runEventArgs.RunningState == SequencerData.RunningState.Paused);
                // Every device in the sequence, not only the run-enabled ones, is marked
                // unavailable to the owner while running and available again when idle.
                foreach (var definition in Sequencer.Sequence.Devices.Definitions)
                {
                    _parent.SetDeviceAvailability(definition.DeviceReference, !running);
                }
                // The owner is told the identifier carried by the event, not this view model's
                // SequenceID.
                _parent.UpdateRunningState(runEventArgs.SequenceID, running);

                // When the state becomes Paused while Sequencer.IsPaused is false and pause data
                // exists, the pause data goes to PauseSequenceFactory, and a true result resumes
                // the run.
                if (!Sequencer.IsPaused && runEventArgs.RunningState == SequencerData.RunningState.Paused  
                    && _sequencer.SequenceData.PauseData != null && PauseSequenceFactory.SequencePaused(_sequencer.SequenceData.PauseData)) 
                    Sequencer.ResumeSequence(); 
            }
        }
        # endregion

        /// <summary>
        /// Forwards to the SequenceViewModel.
        /// </summary>
        public void UpdateDeviceUse()
        {
            SequenceViewModel.UpdateDeviceUse();
        }

        # region User Interface Support

        /// <summary>
        /// Access goes through the Sequencer property, which creates it on demand; CloseSequencer
        /// and CopySequenceXML touch the field directly.
        /// </summary>
        private Sequencer _sequencer;                                                                           // Accessor returns a constructed sequencer or the constructed one
        private readonly SequenceViewModel _sequenceViewModel;
        private SequenceElementViewModel _selectedTreeItem;                                                     // Accessor uses SetSelectedTreeItem to update
        /// <summary>
        /// Created with the instance so the Sequencer getter and run-state guards can use it before
        /// any sequence is loaded.
        /// </summary>
        private readonly RunningSequenceViewModel _runningSequenceViewModel = new RunningSequenceViewModel();
        private SequenceOverviewViewModel _overviewViewModel;
        private readonly ISequenceOwner _parent;
        private MenuViewModel _menus;
        private bool _isOpen;
        /// <summary>
        /// Set by Dispose(bool) and checked by both Dispose entry points so cleanup runs once.
        /// </summary>
        private bool disposed;

        #endregion

        # region Private Commands
        /// <summary>
        /// Backing fields for the command properties, each filled on first read and kept for the
        /// life of the instance.
        /// </summary>
        private ICommand _getStepForwardSequenceCommand;
        private ICommand _getStepBackSequenceCommand;
        private ICommand _getPauseSequenceCommand;
        private ICommand _getResumeSequenceCommand;
        private ICommand _getRemoveSequenceCommand;
        private ICommand _getSaveSequenceCommand;
        private ICommand _getSaveAsSequenceCommand;
        private ICommand _getRunSequenceCommand;
        private ICommand _getRunSequenceOptionsCommand;
        private ICommand _getEditSequenceCommand;
        private ICommand _getStopSequenceCommand;

        #endregion
    }
}
