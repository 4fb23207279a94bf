/*
 * Keeps the set of open sequencers, builds the sequencer menu from them, and sits between those
 * sequencers and the devices they may drive. Menu commands create, open (from a file dialog or the
 * recent-files list), manage and stop sequences. Each path builds a SequencerViewModel owned by
 * this instance, adds it to the private collection only when loading succeeds, and then rebuilds
 * Menus. A dictionary of known devices, each flagged available or not, feeds AvailableDevices(),
 * which every new sequencer receives. Most public members take one shared lock; some private
 * helpers run only inside the lock their public callers already hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager;
using Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Owns every open SequencerViewModel and passes itself to each one as its owner. Sequencers
    /// call back into it to get unique names, report running state, remove themselves and show
    /// validation results.
    /// </summary>
    public class SequenceCollectionViewModel : ObservableObject, ISequenceOwner
    {
        /// <summary>
        /// Backing store for the open sequencers. Only this class adds or removes entries; outside
        /// code sees it through the read-only SequenceViewModels wrapper, which follows its
        /// changes.
        /// </summary>
        private readonly ObservableCollection<SequencerViewModel> _sequenceViewModels;
        private ObservableCollection<MenuViewModel> _menuViewModel;
        /// <summary>
        /// Path of the last sequence file chosen in the dialog or the recent list. It seeds the
        /// next Open dialog's file name and start folder.
        /// </summary>
        private String _sequencePath;
        private bool _isRunning;
        private bool _isOpen;
        private bool _openSequenceIsOpen;

        /// <summary>
        /// Each command is created on the first read of its Click...Command property and then
        /// cached, so bindings and menu items share one instance.
        /// </summary>
        private ICommand _getCreateSequenceCommand;
        private ICommand _getLoadSequenceLogEventCommand;
        private ICommand _getOpenSequenceCommand;
        private ICommand _getStopAllSequenceCommand;
        private ICommand _getSequenceManagerCommand;
        private ICommand _getMRUOpenSequenceCommand;
        public IShowSequenceValidationResultsFactory ShowSequenceValidationResultsFactory { get; set; }
        public IEditSequenceFactory EditSequenceFactory { get; set; }
        public ISequenceManagerFactory ShowSequenceManagerFactory { get; set; }
        public ICommand ClickCreateSequenceCommand => _getCreateSequenceCommand ?? (
                                                    _getCreateSequenceCommand = new RelayCommand(CreateSequence));
        public ICommand ClickLoadSequenceLogEventCommand => _getLoadSequenceLogEventCommand ?? (
                       _getLoadSequenceLogEventCommand = new RelayCommand(LoadSequenceLog));
        public ICommand ClickOpenSequenceCommand => _getOpenSequenceCommand ?? (
                                                _getOpenSequenceCommand = new RelayCommand(OpenSequence));
        public ICommand ClickSequenceManagerCommand => _getSequenceManagerCommand ?? (
                                                      _getSequenceManagerCommand = new RelayCommand(ShowSequenceManager));
        /// <summary>
        /// Takes a string parameter; recent-file menu items supply the full file path as that
        /// parameter.
        /// </summary>
        public ICommand ClickMRUOpenSequenceCommand => _getMRUOpenSequenceCommand ??
                  (_getMRUOpenSequenceCommand = new RelayCommand<String>(MRUOpenSequence));
        public ICommand ClickStopAllSequenceCommand => _getStopAllSequenceCommand ?? (
                       _getStopAllSequenceCommand = new RelayCommand(StopAllSequence));

        /// <summary>
        /// Guards both the sequencer collection and the device dictionary. C# lock is re-entrant on
        /// one thread, so locked methods such as SplitSequence and StopSequenceContaining can call
        /// other locked members without deadlocking.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// A value of true means the device may be offered to sequences and may be removed. False
        /// comes only from SetDeviceAvailability. It keeps the device out of AvailableDevices() and
        /// blocks RemoveAvailableDevice, but the entry stays in the dictionary.
        /// </summary>
        private readonly Dictionary<DeviceReference, bool> _availableDevices = new Dictionary<DeviceReference, bool>();

        public SequenceLogManagerViewModel SequenceLogManagerViewModels { get; } = new SequenceLogManagerViewModel();

        /// <summary>
        /// Order matters here. The collection and MRUCollection must exist before
        /// BuildMenuViewModel runs, because the menu reads both. Reading
        /// ClickMRUOpenSequenceCommand creates that command before it is given to the MRU
        /// collection.
        /// </summary>
        public SequenceCollectionViewModel()
        {
            _sequenceViewModels= new ObservableCollection<SequencerViewModel>();
            // The wrapper reflects later Add/Remove calls on _sequenceViewModels; it is not a
            // snapshot.
            SequenceViewModels = new ReadOnlyObservableCollection<SequencerViewModel>(_sequenceViewModels);
            MRUCollection = new MRUCollectionExt(ClickMRUOpenSequenceCommand,  "Sequence_MRU");
            Menus = BuildMenuViewModel();
        }

        public MRUCollectionExt MRUCollection { get; }

        public string SequencePath
        {
            get { return _sequencePath; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged; the
            // other simple properties below do the same.
            set
            {
                _sequencePath = value;
                RaisePropertyChanged(() => SequencePath);
            }
        }

        public ReadOnlyObservableCollection<SequencerViewModel> SequenceViewModels { get; }

        public ObservableCollection<MenuViewModel> Menus
        {
            get { return _menuViewModel; }
            set
            {
                _menuViewModel = value;
                RaisePropertyChanged(() => Menus);
            }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value;
                RaisePropertyChanged(() => IsRunning);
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


        public bool OpenSequenceIsOpen
        {
            get { return _openSequenceIsOpen; }
            set
            {
                _openSequenceIsOpen = value;
                RaisePropertyChanged(() => OpenSequenceIsOpen);
            }
        }

        /// <summary>
        /// Builds a new menu tree on every call instead of patching the old one. Order: New, Open,
        /// Recent (only when there are recent files), Manage, Stop All, two separators plus one
        /// node per open sequence (the separators only when any are open), two more separators,
        /// Open Log.
        /// </summary>
        private ObservableCollection<MenuViewModel> BuildMenuViewModel()
        {
            var items = new ObservableCollection<MenuViewModel>();

            var menu = new MenuViewModel { MenuText = "New", ToolTip = "Create new Sequence", Command = ClickCreateSequenceCommand };
            items.Add(menu);
            menu = new MenuViewModel { MenuText = "Open", ToolTip = "Open Sequence", Command = ClickOpenSequenceCommand };
            items.Add(menu);
            if ((MRUCollection != null) && (MRUCollection.MRUList.Count > 0))
            {
                // Each recent entry shows the short name, uses the full file name as tooltip, and
                // passes that full file name as the command parameter. MRUOpenSequence therefore
                // gets a complete path.
                var recentSequences = new ObservableCollection<MenuViewModel>(
                        MRUCollection.MRUList.Select(
                            mruItem =>
                                new MenuViewModel
                                {
                                    MenuText = mruItem.ShortName,
                                    ToolTip = mruItem.FileName,
                                    Command = mruItem.OpenCommand,
                                    RequiresParameter = true,
                                    CommandParameter = mruItem.FileName
                                }).ToList());
                menu = new MenuViewModel { MenuText = "Recent", ToolTip = "Load recently used sequences", Children = recentSequences };
                items.Add(menu);
            }

            
            menu = new MenuViewModel { MenuText = "Manage", ToolTip = "Manage Sequences", Command = ClickSequenceManagerCommand };
            items.Add(menu);
            
            // Always created disabled and stored in a field so UpdateRunningState can enable it
            // later. After a rebuild, Stop All stays disabled until the next UpdateRunningState
            // call, even if a sequence is still running.
            _stopMenuItem = new MenuViewModel { MenuText = "Stop All", IsEnabled = false, Command = ClickStopAllSequenceCommand };
            items.Add(_stopMenuItem);

            if (_sequenceViewModels.Count > 0)
            {
                menu = new MenuViewModel { MenuText = "Separator", IsSeparator = true, IsEnabled = false };
                items.Add(menu);
                menu = new MenuViewModel { MenuText = "Separator", IsSeparator = true, IsEnabled = false };
                items.Add(menu);
            }

                // Each sequencer supplies its own ready-made menu node, added in collection order.
                foreach (SequencerViewModel model in _sequenceViewModels)
                    items.Add(model.Menus);
            menu = new MenuViewModel { MenuText = "Separator", IsSeparator = true, IsEnabled = false };
            items.Add(menu);
            menu = new MenuViewModel { MenuText = "Separator", IsSeparator = true, IsEnabled = false };
            items.Add(menu);

            menu = new MenuViewModel { MenuText = "Open Log...", Command = ClickLoadSequenceLogEventCommand };
            items.Add(menu);


            return items;
        }

        /// <summary>
        /// Stops every running sequence that uses any device with this serial number. When a reason
        /// is given, it records one error event per stopped sequence. Sequences that use the device
        /// but are not running are left alone.
        /// </summary>
        public void StopSequenceContaining(String serialNo, String reason = null)
        {
            lock (_lockObject)
            {
                SequencesUsingSerialNo(serialNo);
                foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
                {
                    if (sequencerViewModel.UsesDevice(serialNo))
                    {
                        if (sequencerViewModel.Sequencer.IsRunning)
                        {
                            sequencerViewModel.StopSequence();
                            if (!string.IsNullOrEmpty(reason))
                            {
                                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroup.SequenceExecution), $@"Sequence Stopped", reason,
                                    new Dictionary<string, object> { { "Serial Number", serialNo } });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the serial-number overload, but matches on the full device reference. The error
        /// flag picks an error or a warning log entry; with a null or empty reason, nothing is
        /// logged either way.
        /// </summary>
        public void StopSequenceContaining(DeviceReference deviceReference, String reason = null, bool error = true)
        {
            lock (_lockObject)
            {
                SequencesUsingSerialNo(deviceReference.SerialNo);
                foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
                {
                    if (sequencerViewModel.UsesDevice(deviceReference))
                    {
                        if (sequencerViewModel.Sequencer.IsRunning)
                        {
                            sequencerViewModel.StopSequence();
                            if (!string.IsNullOrEmpty(reason))
                            {
                                if (error)
                                {
                                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroup.SequenceExecution), $@"Sequence Stopped", reason,
                                        new Dictionary<string, object> { { "Device", deviceReference } });
                                }
                                else
                                {
                                    EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(EventGroup.SequenceExecution), $@"Sequence Stopped", reason,
                                        new Dictionary<string, object> { { "Device", deviceReference } });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns name when no open sequence uses it. Otherwise it adds 1, 2, 3… to the original
        /// name until the result is free. Example: with "Untitled" and "Untitled1" open, "Untitled"
        /// becomes "Untitled2". The comparison is case-sensitive.
        /// </summary>
        public String MakeUniqueName(String name, String currentName = null)
        {
            lock (_lockObject)
            {
                if (!string.IsNullOrEmpty(currentName) && name == currentName)
                {
                    // same as current name, no name change!
                    return name;
                }
                String newName = name;
                int sufix = 1;
                // Each new candidate is the base name plus the counter, so suffixes never pile up
                // (never "Untitled12" from "Untitled1").
                while (_sequenceViewModels.AsEnumerable().Any(item => item.SequenceName == newName))
                {
                    newName = name + sufix;
                    sufix++;
                }
                return newName;
            }
        }
        /// <summary>
        /// True when no open sequence has exactly this name (case-sensitive), or when the name
        /// equals the caller's current name. A sequence that keeps its own name is therefore not
        /// counted as a clash.
        /// </summary>
        public Boolean IsUniqueName(String name, String currentName = null)
        {
            lock (_lockObject)
            {
                if (!string.IsNullOrEmpty(currentName) && name == currentName)
                {
                    // same as current name, no name change!
                    return true;
                }
                return _sequenceViewModels.AsEnumerable().All(item => item.SequenceName != name);
            }
        }

        /// <summary>
        /// Registers each device as available unless it is already known. A device that is already
        /// known keeps its existing flag, so one marked unavailable stays unavailable. Every open
        /// sequencer then re-evaluates which devices it uses.
        /// </summary>
        public void AddAvailableDevices(IList<DeviceReference> devices)
        {
            lock (_lockObject)
            {
                foreach (DeviceReference deviceReference in devices)
                {
                    // For this device type, the channel-0 entry from DeviceModel is registered as
                    // well. Sequences can then refer to either the device reference or its first
                    // channel's ID.
                    if (BenchtopBrushlessMotor.DevicePrefix103 == deviceReference.DeviceType)
                    {
                        //The Benchtop controllers (BSC / BBD) will be represented in the model as two controllers, each with ONE motor channel
                        //So I know here (and only here) that channel 0 is available.
                        DeviceReference chan0Device = DeviceModel.Instance[deviceReference.SerialNo][0].ID;
                        if (!_availableDevices.ContainsKey(chan0Device))
                        {
                            _availableDevices.Add(chan0Device, true);
                        }
                    }

                    if (!_availableDevices.ContainsKey(deviceReference))
                    {
                        _availableDevices.Add(deviceReference, true);
                    }
                }
                UpdateDeviceUse();
            }
        }
        public bool CanRemoveAvailableDevice(DeviceReference deviceReference)
        {
            lock (_lockObject)
            {
                // False both for devices never added and for devices flagged unavailable.
                return _availableDevices.ContainsKey(deviceReference) && _availableDevices[deviceReference];
            }
        }

        /// <summary>
        /// Removes a device only if it is present and flagged available, then refreshes every
        /// sequencer's device use. Returns whether it removed anything.
        /// </summary>
        public bool RemoveAvailableDevice(DeviceReference deviceRef)
        {
            lock (_lockObject)
            {
                // Runs before the check, so the device's configuration settings are released even
                // when the method returns false.
                DeviceConfigurationManager.ReleaseSettings(deviceRef);
                if (_availableDevices.Keys.Contains(deviceRef) && _availableDevices[deviceRef])
                {
                    _availableDevices.Remove(deviceRef);
                    UpdateDeviceUse();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Only changes the flag of a device that is already registered; unknown references are
        /// ignored. Sequencers are not told to refresh here.
        /// </summary>
        public void SetDeviceAvailability(DeviceReference deviceReference, bool available)
        {
            lock (_lockObject)
            {
                if (_availableDevices.ContainsKey(deviceReference))
                {
                    _availableDevices[deviceReference] = available;
                }
            }
        }
        /// <summary>
        /// Builds a new dictionary on each call. It keeps only devices flagged available that
        /// DeviceModel currently resolves to a non-null device, and maps each reference to that
        /// DeviceModel entry.
        /// </summary>
        public Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> AvailableDevices()
        {
            lock (_lockObject)
            {
                return _availableDevices.AsEnumerable().Where(item => item.Value && (null != DeviceModel.Instance[item.Key])).ToDictionary(item => item.Key, item => (DeviceModel.Instance[item.Key]));
            }
        }

        /// <summary>
        /// Opens the editor through EditSequenceFactory and runs the sequence only if the editor
        /// reports true. With no factory set, nothing is shown and nothing runs.
        /// </summary>
        public void EditSequence(SequencerViewModel viewModel)
        {
            SequencerEditViewModel editSequence = new SequencerEditViewModel(viewModel);
            if ((EditSequenceFactory != null)
                && (EditSequenceFactory.EditSequence(editSequence)))
            {
                viewModel.RunSequence();
            }
        }

        /// <summary>
        /// Shows the start-run options box only when the sequence's run options are
        /// CustomRunOptions and a factory is set. Returns true only if the user confirms; every
        /// other case returns false.
        /// </summary>
        public bool RunSequenceOptions(SequencerViewModel viewModel)
        {
            if ((viewModel.Sequencer.Sequence.MakeRunOptions(true) is CustomRunOptions runOptions)
                && (EditSequenceFactory != null))
            {
                SequenceRunOptionsViewModel destination = new SequenceRunOptionsViewModel(runOptions);
                if (EditSequenceFactory.ShowStartRunBox(destination))
                {
                    return true;
                }
            }
            return false;
        }

        private MenuViewModel _stopMenuItem;

        /// <summary>
        /// New sequences start with no file path and take the first free "Untitled" name. Pause and
        /// repair dialogs are parented to the application's main window.
        /// </summary>
        private void CreateSequence()
        {
            SequencerViewModel newSequence = new SequencerViewModel(this, MakeUniqueName("Untitled"), null)
            {
                PauseSequenceFactory = new PauseSequenceFactory(System.Windows.Application.Current.MainWindow),
                RepairSequenceFactory = new RepairSequenceFactory(System.Windows.Application.Current.MainWindow)
            };
            // On failure the half-built sequencer is closed so it releases whatever it acquired,
            // and it is never added to the collection.
            if (newSequence.CreateSequence(AvailableDevices()))
            {
                _sequenceViewModels.Add(newSequence);
                Menus = BuildMenuViewModel();
                IsOpen = true;
                EditSequence(newSequence);
                // Built after the edit step, from the sequence model as it stands at that point.
                newSequence.OverviewViewModel = new SequenceOverviewViewModel(newSequence.SequenceViewModel.Sequence);
            }
            else
            {
                newSequence.CloseSequencer();
                MessageBox.Show("Failed to Create Sequence", "Create Sequence Error");
            }
        }

        private void LoadSequenceLog()
        {
            SequenceLogManagerViewModels.LoadSequence();
        }

        /// <summary>
        /// Tests RunningSequenceViewModel.Running, whereas StopSequenceContaining tests
        /// Sequencer.IsRunning. It does not take the lock.
        /// </summary>
        private void StopAllSequence()
        {
            foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
                if (sequencerViewModel.RunningSequenceViewModel.Running)
                    sequencerViewModel.StopSequence();
        }

        /// <summary>
        /// Takes no lock itself; its callers in this class call it while holding _lockObject.
        /// </summary>
        private void UpdateDeviceUse()
        {
            foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
                sequencerViewModel.UpdateDeviceUse();
        }



        /// <summary>
        /// The default folder is the user's Documents folder, then App.Company, then
        /// App.ApplicationName. It is created if missing, and any failure shows a message and
        /// abandons the open before the dialog appears.
        /// </summary>
        private void OpenSequence()
        {
            string sequencePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);

            if (!Directory.Exists(sequencePath))
            {

                try
                {
                    Directory.CreateDirectory(sequencePath);
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show($@"Unable to create directory ""{sequencePath}"" - Access is restricted", "Open Sequence Error");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show($@"Unable to create directory ""{sequencePath}"" - {ex.Message}", "Open Sequence Error");
                    return;
                }

                // A second check that catches a create call that returned without error but left
                // no folder.
                if (!Directory.Exists(sequencePath))
                {
                    MessageBox.Show($@"Unable to create directory ""{sequencePath}""", "Open Sequence Error");
                    return;
                }
            }


            // When a previous path exists, both the suggested file name and the start folder come
            // from it; otherwise the default folder and the name "Sequence" are used.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = @"Open Sequence",
                CheckFileExists = true,
                FileName = (String.IsNullOrEmpty(_sequencePath)) ? @"Sequence" : _sequencePath,
                DefaultExt = @".Sequence",
                Filter = @"Kinesis Sequence|*.sequence",
                InitialDirectory = (String.IsNullOrEmpty(_sequencePath)) ? sequencePath : Path.GetFullPath(_sequencePath)
            };

            bool? result = openFileDialog.ShowDialog();
            // ShowDialog returns bool?; null or false (cancel or close) both abort.
            if (result != true)
                return;
            var name = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            // The sequence name is the file name without extension. A file whose name matches an
            // open sequence is refused, so the MakeUniqueName call below returns the name
            // unchanged.
            if (!IsUniqueName(name))
            {
                MessageBox.Show($@"The sequence ""{name}"" is already open", "Open Sequence Error");
                return;
            }
            // Written to the field directly, so no PropertyChanged is raised for SequencePath. It
            // is set before the load, so a failed load still changes the path that seeds the next
            // dialog.
            _sequencePath = openFileDialog.FileName;
            SequencerViewModel newSequence = new SequencerViewModel(this, MakeUniqueName(name), SequencePath)
            {
                PauseSequenceFactory = new PauseSequenceFactory(System.Windows.Application.Current.MainWindow),
                RepairSequenceFactory = new RepairSequenceFactory(System.Windows.Application.Current.MainWindow)
            };
            if (newSequence.OpenSequence(_sequencePath, AvailableDevices()))
            {
                _sequenceViewModels.Add(newSequence);
                // Only a successful open adds the file to the recent list; the menu is rebuilt
                // afterwards so the Recent submenu includes it.
                MRUCollection.AddFilename(_sequencePath);
                Menus = BuildMenuViewModel();
                IsOpen = true;
            }
            else
            {
                newSequence.CloseSequencer();
                MessageBox.Show("Failed to load Sequence", "Open Sequence Error");
            }
        }

        /// <summary>
        /// Reopens a recent file from its full path. Unlike OpenSequence, it does not refuse a name
        /// that is already open; it gives it a suffixed name instead, e.g. a second "Scan" becomes
        /// "Scan1".
        /// </summary>
        private void MRUOpenSequence(String sequence)
        {
            OpenSequenceIsOpen = false;
            string name = Path.GetFileNameWithoutExtension(sequence);
            _sequencePath = sequence;
            SequencerViewModel newSequence = new SequencerViewModel(this, MakeUniqueName(name), _sequencePath)
            {
                PauseSequenceFactory = new PauseSequenceFactory(System.Windows.Application.Current.MainWindow),
                RepairSequenceFactory = new RepairSequenceFactory(System.Windows.Application.Current.MainWindow)
            };
            if (newSequence.OpenSequence(_sequencePath, AvailableDevices()))
            {
                _sequenceViewModels.Add(newSequence);
                Menus = BuildMenuViewModel();
                IsOpen = true;
            }
            else
            {
                newSequence.CloseSequencer();
                // A recent file that fails to load is dropped from the recent list.
                MRUCollection.RemoveFilename(_sequencePath);
                MessageBox.Show(@"Failed to load Sequence", "Open Sequence Error");
            }
        }

        /// <summary>
        /// Adds the saved path to the recent list and rebuilds the menu so the Recent submenu shows
        /// it right away.
        /// </summary>
        public void SequenceSaved(String sequencePath)
        {
            lock (_lockObject)
            {
                MRUCollection.AddFilename(sequencePath);
                Menus = BuildMenuViewModel();
            }
        }

        /// <summary>
        /// Closes and removes the first sequencer with this ID. The menu is rebuilt even when no
        /// sequencer matches, so an unknown ID is harmless.
        /// </summary>
        public void RemoveSequence(Guid sequenceID)
        {
            lock (_lockObject)
            {
                if (_sequenceViewModels.AsEnumerable().Any(item => item.SequenceID == sequenceID))
                {
                    var toRemove = _sequenceViewModels.AsEnumerable().First(item => item.SequenceID == sequenceID);
                    toRemove.CloseSequencer();
                    _sequenceViewModels.Remove(toRemove);
                }
                Menus = BuildMenuViewModel();
            }
        }
        /// <summary>
        /// Batch form: unknown IDs are skipped, and the menu is rebuilt once after all removals
        /// instead of once per ID.
        /// </summary>
        public void RemoveSequence(IEnumerable<Guid> sequenceIDs)
        {
            lock (_lockObject)
            {
                foreach (Guid sequenceID in sequenceIDs)
                {
                    if (_sequenceViewModels.AsEnumerable().Any(item => item.SequenceID == sequenceID))
                    {
                        var toRemove = _sequenceViewModels.AsEnumerable().First(item => item.SequenceID == sequenceID);
                        toRemove.CloseSequencer();
                        _sequenceViewModels.Remove(toRemove);
                    }
                }
                Menus = BuildMenuViewModel();   // required
            }
        }

        /// <summary>
        /// Reloads each listed sequence that is still open; unknown IDs are skipped. The sequencer
        /// is found again by name, which works because the naming methods above keep names unique.
        /// A failed reload is logged as a diagnostic, and the loop goes on to the next ID.
        /// </summary>
        public void ReloadSequences(IEnumerable<Guid> sequences, bool showValidationResult)
        {
            lock (_lockObject)
            {
                foreach (Guid sequenceID in sequences)
                {
                    if (_sequenceViewModels.AsEnumerable().Any(item => item.SequenceID == sequenceID))
                    {
                        var sequenceName = _sequenceViewModels.AsEnumerable().First(item => item.SequenceID == sequenceID).SequenceName;
                        EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventGroup.SequenceReloading), $"Reloading sequence", sequenceName);
                        if (!_sequenceViewModels.AsEnumerable().First(item => item.SequenceName == sequenceName).Reload(showValidationResult))
                        {
                            EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventGroup.SequenceReloading), $"Reloading sequence failed", sequenceName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes each sequencer before removing it, always taking index 0 until the collection is
        /// empty. Menus and IsOpen are not updated here.
        /// </summary>
        public void CloseAll()
        {
            lock (_lockObject)
            {
                while (_sequenceViewModels.Count > 0)
                {
                    _sequenceViewModels[0].CloseSequencer();
                    _sequenceViewModels.Remove(_sequenceViewModels[0]);
                }
            }
        }
        
        /// <summary>
        /// True if at least one open sequence uses the device reference.
        /// </summary>
        public bool UsesDevice(DeviceReference deviceRef)
        {
            lock (_lockObject)
            {
                return SequenceViewModels.Any(item => item.UsesDevice(deviceRef));
            }
        }
        public bool UsesDevice(String serialNo)
        {
            lock (_lockObject)
            {
                return SequenceViewModels.Any(item => item.UsesDevice(serialNo));
            }
        }

        public List<String> SequencesUsingDeviceRef(DeviceReference deviceRef)
        {
            lock (_lockObject)
            {
                return SequenceViewModels.Where(item => item.UsesDevice(deviceRef)).Select(item => item.SequenceName).ToList();
            }
        }
        /// <summary>
        /// IDs of sequences that use at least one device in the list; each sequence appears at most
        /// once.
        /// </summary>
        public List<Guid> SequencesUsingDeviceRef(List<DeviceReference> deviceRef)
        {
            lock (_lockObject)
            {
                return SequenceViewModels.Where(item => deviceRef.Any(item.UsesDevice)).Select(item => item.SequenceID).ToList();
            }
        }
        /// <summary>
        /// Used by StopSequenceContaining; matches on serial number rather than on the full device
        /// reference.
        /// </summary>
        public List<Guid> SequencesUsingSerialNo(string serialNo)
        {
            lock (_lockObject)
            {
                return SequenceViewModels.Where(item => item.UsesDevice(serialNo)).Select(item => item.SequenceID).ToList();
            }
        }
        
        /// <summary>
        /// Recomputes IsRunning across all sequencers instead of trusting the reported state. One
        /// sequence stopping therefore does not clear IsRunning while another still runs. Stop All
        /// is enabled to match.
        /// </summary>
        public void UpdateRunningState(String sequenceID, bool running)
        {
            lock (_lockObject)
            {
                IsRunning = SequenceViewModels.Any(item => item.RunningSequenceViewModel.Running);
                if (null != _stopMenuItem)
                    _stopMenuItem.IsEnabled = IsRunning;
            }
        }

        /// <summary>
        /// With no factory set, returns true, which callers treat as the user accepting; otherwise
        /// returns the factory's answer.
        /// </summary>
        public bool ShowSequenceValidationResults(List<ValidationResultsCollectionViewModel> results, string message, bool canCancel)
        {
            lock (_lockObject)
            {
                return ShowSequenceValidationResultsFactory == null || ShowSequenceValidationResultsFactory.ShowResults(results, message, canCancel);
            }
        }
        /// <summary>
        /// Message-only form, with the same rule of true when no factory is set.
        /// </summary>
        public bool ShowSequenceValidationResults(String message, String title, Boolean canCancel)
        {
            lock (_lockObject)
            {
                return ShowSequenceValidationResultsFactory == null || ShowSequenceValidationResultsFactory.ShowResults(message, title, canCancel);
            }
        }



        public void ShowSequenceManager()
        {
            ShowSequenceManagerEx();
        }

        /// <summary>
        /// Does nothing when ShowSequenceManagerFactory is null.
        /// </summary>
        private void ShowSequenceManagerEx(SequenceManagerViewModel.FunctionMask functionMask = SequenceManagerViewModel.FunctionMask.AllFunctions)
        {
            ShowSequenceManagerFactory?.Show(this, functionMask);
        }


       
        /// <summary>
        /// Uses |= instead of ||, so every sequencer processes the change even after one has
        /// already reported one.
        /// </summary>
        private bool ProcessDeviceSettingsChanges(DeviceReference deviceReference)
        {
            bool changed = false;
            foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
            {
                changed |= sequencerViewModel.SequenceViewModel.ProcessDeviceSettingsChanges(deviceReference);
            }
            return changed;
        }
        /// <summary>
        /// Validates each sequence from element 0 without correcting anything and groups failures
        /// by sequence name. Returns true when nothing failed. Otherwise it returns the user's
        /// answer to a cancelable "attempt to auto correct" prompt.
        /// </summary>
        private bool ValidateSequences(DeviceReference deviceReference)
        {
            List<ValidationResultsCollectionViewModel> pendingErrors = new List<ValidationResultsCollectionViewModel>();
            foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
            {
                SequenceValidationDefinition validationDefinition = new SequenceValidationDefinition(false)
                {
                    Devices = sequencerViewModel.Sequencer.Sequence.Devices.Definitions
                };
                List<SequenceValidationResult> results = new List<SequenceValidationResult>(); ;
                if (!sequencerViewModel.SequenceViewModel.ValidateElement(0, deviceReference, false, results, validationDefinition))
                {
                    pendingErrors.Add(new ValidationResultsCollectionViewModel(sequencerViewModel.SequenceName, results));
                }
            }
            return pendingErrors.Count <= 0 || ShowSequenceValidationResults(pendingErrors, "Validation Issues Exist" + Environment.NewLine + "Attempt to auto correct errors", true);
        }
        /// <summary>
        /// Validates again with correction on. A sequence's results are shown whenever any were
        /// produced, even if that sequence now passes, so corrections made are reported. anyError
        /// picks the message: "still exist" if any sequence still fails, otherwise "corrected".
        /// With no results at all, it returns true when nothing failed.
        /// </summary>
        private bool CorrectInvalidSequences(DeviceReference deviceReference)
        {
            bool anyError = false;
            List<ValidationResultsCollectionViewModel> pendingErrors = new List<ValidationResultsCollectionViewModel>();
            foreach (SequencerViewModel sequencerViewModel in _sequenceViewModels)
            {
                SequenceValidationDefinition validationDefinition = new SequenceValidationDefinition(false)
                {
                    Devices = sequencerViewModel.Sequencer.Sequence.Devices.Definitions
                };
                List<SequenceValidationResult> results = new List<SequenceValidationResult>(); ;
                if (!sequencerViewModel.SequenceViewModel.ValidateElement(0, deviceReference, true, results, validationDefinition))
                {
                    anyError = true;
                }
                if (results.Count > 0)
                {
                    pendingErrors.Add(new ValidationResultsCollectionViewModel(sequencerViewModel.SequenceName, results));
                }
            }
            if (pendingErrors.Count > 0)
            {
                return anyError ? ShowSequenceValidationResults(pendingErrors, "Validation Issues Still Exist" + Environment.NewLine + "Some errors could not be auto corrected", false) : ShowSequenceValidationResults(pendingErrors, "Validation Issues Corrected Succesfully", false);
            }
            return !anyError;
        }


        /// <summary>
        /// Updates every sequence for the changed device settings, then validates them, offers
        /// auto-correction and applies it.
        /// </summary>
        public bool DoDeviceSettingsUpdated(DeviceReference deviceReference)
        {
            lock (_lockObject)
            {
                /* Refresh /update sequences using that device */
                ProcessDeviceSettingsChanges(deviceReference);     /* matches up pointers so all instances of the device are updated    */
                // If validation finds no errors, it returns true and correction still runs; it
                // usually finds nothing and returns true without a dialog. If the user accepts the
                // prompt, correction runs and its result is returned. If the user declines,
                // ValidateSequences returns false, so the method returns true and skips
                // correction.
                return !ValidateSequences(deviceReference) || CorrectInvalidSequences(deviceReference);
            }
        }

        /// <summary>
        /// Loads a copy of the selected sequence's XML into a new sequencer with a unique name and
        /// no file path, so the copy is unsaved and not added to the recent list. On failure,
        /// newSequence is null and an error box is shown.
        /// </summary>
        public bool DuplicateSequence(SequencerViewModel selectedSequence, out SequencerViewModel newSequence, string newSequenceName)
        {
            lock (_lockObject)
            {
                SequencerViewModel newSequencer = new SequencerViewModel(this, MakeUniqueName(newSequenceName), null)
                {
                    PauseSequenceFactory = new PauseSequenceFactory(System.Windows.Application.Current.MainWindow),
                    RepairSequenceFactory = new RepairSequenceFactory(System.Windows.Application.Current.MainWindow)
                };
                if (newSequencer.OpenSequence(selectedSequence.CopySequenceXML(), AvailableDevices()))
                {
                    _sequenceViewModels.Add(newSequencer);
                    Menus = BuildMenuViewModel();
                    IsOpen = true;
                    newSequence = newSequencer;
                    return true;
                }
                newSequence = null;
                newSequencer.CloseSequencer();
                MessageBox.Show("Failed to Create Sequence", "Create Sequence Error");
                return false;

            }
        }

        /// <summary>
        /// Duplicates the sequence, then removes from the copy every device not in the list, so the
        /// copy keeps only the chosen devices. With moveDevices, those devices are also removed
        /// from the original; without it, both sequences keep them. Returns false with a null
        /// newSequence when duplication fails.
        /// </summary>
        public bool SplitSequence(SequencerViewModel selectedSequence, IList<DeviceReference> devices, out SequencerViewModel newSequence, bool moveDevices, bool removeEmptyEvents, bool removeMergeTimes, string _newSequenceName)
        {
            lock (_lockObject)
            {
                if (DuplicateSequence(selectedSequence, out newSequence, _newSequenceName))
                {
                    if (moveDevices)
                    {
                        /* Selected device to move */
                        selectedSequence.SequenceViewModel.RemoveDevicesFromEvents(devices, removeEmptyEvents, removeMergeTimes);
                    }
                    /* Remove the devices NOT selected to move */
                    IList<DeviceReference> deviceReferences = new List<DeviceReference>(newSequence.SequenceViewModel.Sequence.Devices.AllDevicesBut(devices).Keys);
                    newSequence.SequenceViewModel.RemoveDevicesFromEvents(deviceReferences, removeEmptyEvents, removeMergeTimes);

                    return true;
                }
            }
            return false;

        }
    }
}
