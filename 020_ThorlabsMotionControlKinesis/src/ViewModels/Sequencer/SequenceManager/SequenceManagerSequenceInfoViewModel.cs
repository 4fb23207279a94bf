/*
 * Holds the selection state shared by the sequence manager's functions: the chosen sequence, the
 * devices it defines, the devices it does not use, and which of its devices are ticked. The list
 * of sequences is taken once, at construction, from sequences that are not running, and the first
 * one is selected. UpdateDevices rebuilds both device lists when the selected sequence changes,
 * when SelectedSequences changes, or after a stage is fixed. Each device view model of the
 * sequence gets UpdateSelectedDevices as a callback, so ticking a device rebuilds SelectedDevices.
 * Most setters raise ContentUpdated so that listeners can refresh their state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerSequenceInfoViewModel : ObservableObject, ISequenceDeviceOwner
    {
        private readonly SequenceCollectionViewModel _sequenceCollection;
        private SequencerViewModel _selectedSequence;
        private ObservableCollection<SequencerViewModel> _selectedSequences;
        private ObservableCollection<SequenceDeviceViewModel> _sequenceDevices;
        private ObservableCollection<SequenceDeviceViewModel> _availableDevices;
        private SequenceDeviceViewModel _selectedSequenceDevice;
        private SequenceDeviceViewModel _selectedAvailableDevice;
        private ObservableCollection<SequenceDeviceViewModel> _selectedDevices;
        private string _newSequenceName;
        private List<SequencerViewModel> _availableSequences;
        /// <summary>
        /// Both option fields are static, so a value set through one instance is seen by every
        /// other instance in the process.
        /// </summary>
        private static bool _removeEmptyEvents;
        private static bool _removeMergeTimes;

        public event EventHandler ContentUpdated; // Occurs when the content has been updated.

        public SequenceManagerSequenceInfoViewModel(SequenceCollectionViewModel sequenceCollection)
        {
            // Both collections are created before anything reads them, so their getters are not
            // null from the start; SelectedDevices is later replaced as a whole rather than
            // changed in place.
            _selectedSequences = new ObservableCollection<SequencerViewModel>(new List<SequencerViewModel>());
            _selectedDevices = new ObservableCollection<SequenceDeviceViewModel>(new List<SequenceDeviceViewModel>());
            _sequenceCollection = sequenceCollection;
            // Only this first collection instance is watched; a collection assigned later through
            // the SelectedSequences setter has no handler attached.
            SelectedSequences.CollectionChanged += SelectedSequences_CollectionChanged;
            // This is a snapshot taken once: sequences that start or stop running later do not
            // change this list.
            AvailableSequences = _sequenceCollection.SequenceViewModels.Where(item => !item.Sequencer.IsRunning).ToList();
            if (AvailableSequences.Any())
            {
                // Assigning through the property already runs UpdateDevices.
                SelectedSequence = AvailableSequences.First();
            }
            // The explicit call matters when no sequence qualifies, because the device lists are
            // then still built through the null-sequence branch.
            UpdateDevices();
        }


        private void SelectedSequences_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDevices();
        }

        public SequenceCollectionViewModel SequenceCollection => _sequenceCollection;

        public List<SequencerViewModel> AvailableSequences
        {
            get { return _availableSequences; }
            set
            {
                _availableSequences = value;
                RaisePropertyChanged(() => AvailableSequences);
            }
        }

        public SequencerViewModel SelectedSequence
        {
            get { return _selectedSequence; }
            set
            {
                _selectedSequence = value;
                RaisePropertyChanged(() => SelectedSequence);
                UpdateDevices();
            }
        }

        public ObservableCollection<SequencerViewModel> SelectedSequences
        {
            get { return _selectedSequences; }
            set
            {
                _selectedSequences = value;
                RaisePropertyChanged(() => SelectedSequences);
                UpdateContentUpdated();
            }
        }

        public ObservableCollection<SequenceDeviceViewModel> SelectedDevices
        {
            get { return _selectedDevices; }
            set
            {
                _selectedDevices = value;
                RaisePropertyChanged(() => SelectedDevices);
                UpdateContentUpdated();
            }
        }

        public ObservableCollection<SequenceDeviceViewModel> SequenceDevices
        {
            get { return _sequenceDevices; }
            set
            {
                _sequenceDevices = value;
                RaisePropertyChanged(() => SequenceDevices);
            }
        }

        public ObservableCollection<SequenceDeviceViewModel> AvailableDevices
        {
            get { return _availableDevices; }
            set
            {
                _availableDevices = value;
                RaisePropertyChanged(() => AvailableDevices);
            }
        }

        public SequenceDeviceViewModel SelectedSequenceDevice
        {
            get { return _selectedSequenceDevice; }
            set
            {
                _selectedSequenceDevice = value;
                RaisePropertyChanged(() => SelectedSequenceDevice);
                UpdateContentUpdated();
            }
        }

        public SequenceDeviceViewModel SelectedAvailableDevice
        {
            get { return _selectedAvailableDevice; }
            set
            {
                _selectedAvailableDevice = value;
                RaisePropertyChanged(() => SelectedAvailableDevice);
                UpdateContentUpdated();
            }
        }

        /// <summary>
        /// Only sequenceDevice is checked for null; SelectedSequence must already be set. The
        /// sequence is revalidated and the lists are rebuilt only when ReplaceDeviceActuator
        /// reports success.
        /// </summary>
        public void FixDeviceStage(SequenceDeviceViewModel sequenceDevice)
        {
            if (sequenceDevice != null &&
                SelectedSequence.ReplaceDeviceActuator(sequenceDevice.Device.Device, sequenceDevice.Device.ExtendedDescription))
            {
                SelectedSequence.ValidateSequence(false, true);
                UpdateDevices();
            }

        }

        public string NewSequenceName
        {
            get { return _newSequenceName; }
            set
            {
                _newSequenceName = value;
                RaisePropertyChanged(() => NewSequenceName);
                UpdateContentUpdated();
            }
        }

        public bool RemoveEmptyEvents
        {
            get => _removeEmptyEvents;
            set
            {
                _removeEmptyEvents = value;
                RaisePropertyChanged(() => RemoveEmptyEvents);
            }
        }

        public bool RemoveMergeTimes
        {
            get => _removeMergeTimes;
            set
            {
                _removeMergeTimes = value;
                RaisePropertyChanged(() => RemoveMergeTimes);
            }
        }

        /// <summary>
        /// The handler is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation. The event args are passed as null.
        /// </summary>
        private void UpdateContentUpdated()
        {
            var temp = ContentUpdated;
            temp?.Invoke(this, null);
        }

        /// <summary>
        /// Each device view model of the selected sequence calls this back when its selection
        /// changes. SelectedDevices is rebuilt from the IsSelected flags. The setter already raises
        /// ContentUpdated, so the event fires twice per call.
        /// </summary>
        private void UpdateSelectedDevices()
        {
            SelectedDevices = new ObservableCollection<SequenceDeviceViewModel>(SequenceDevices.Where(item => item.IsSelected).ToList());
            UpdateContentUpdated();
        }

        public void UpdateDevices()
        {
            // With no sequence selected, the sequence has no devices and every available device is
            // offered. SelectedDevices is not rebuilt in this branch.
            if (_selectedSequence == null)
            {
                SequenceDevices = new ObservableCollection<SequenceDeviceViewModel>(new List<SequenceDeviceViewModel>());
                var temp =
                    _sequenceCollection.AvailableDevices().Values.Select(
                        item => new SequenceDeviceViewModel(item, UpdateSelectedDevices));

                AvailableDevices = new ObservableCollection<SequenceDeviceViewModel>(temp);
            }
            else
            {
                // One view model per device definition, with this instance as owner, so
                // FixDeviceStage can be reached from a device.
                var sequenceDevices = _selectedSequence.SequenceViewModel.Sequence.Devices.Definitions.Select(
                        item => new SequenceDeviceViewModel(this, item, UpdateSelectedDevices)).ToList();
                SequenceDevices = new ObservableCollection<SequenceDeviceViewModel>(sequenceDevices);

                // The ids query is lazy and is enumerated again for each available device.
                // Example: the sequence defines A and B and the collection offers A, B and C, so
                // AvailableDevices holds only C.
                var ids = sequenceDevices.AsEnumerable().Select(item => item.Device.Device);
                var temp =
                    _sequenceCollection.AvailableDevices().Values.Where(
                        item => !ids.Contains(item.ID)).Select(item => new SequenceDeviceViewModel(item, null));

                AvailableDevices = new ObservableCollection<SequenceDeviceViewModel>(temp);
                // SelectedDevices is rebuilt so that it points to the newly built device view
                // models and not to the ones just replaced.
                UpdateSelectedDevices();
            }

            // In the sequence branch, ContentUpdated has already fired inside
            // UpdateSelectedDevices, so listeners receive it several times per rebuild.
            UpdateContentUpdated();
        }
    }
}
