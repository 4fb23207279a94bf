/*
 * Keeps the list of simulated devices shown in the UI in step with the DeviceManager model:
 * _deviceCollection indexes the view models by DeviceID and _simulations holds the same view
 * models for binding. Button commands are created on first access and call the add, remove, clear,
 * enable, disable, save and load methods below. A new simulation comes from
 * CreateSimulationFactory and is kept only if the manager accepts its device. Loading reconciles
 * the current IDs against SimulationSettings.Instance, removing IDs that are absent and adding new
 * ones while leaving matching IDs untouched. ConnectionsEnabled is recomputed from the devices'
 * ConnectionEnabled flags after adds, removes and device property changes.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Thorlabs.MotionControl.KinesisSimulator;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    using ThorLabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces;

    using Thorlabs.MotionControl.Tools.WPF;

    using Microsoft.Win32;

    public class DeviceManagerViewModel : BaseViewModel, Thorlabs.MotionControl.KinesisSimulator.ViewModels.IGenericDeviceViewModelOwner
    {
        #region Fields

        private readonly DeviceManager _manager = new DeviceManager();
        private IPipeServerMessageSink _sink;
        /// <summary>
        /// Keyed by DeviceID and expected to hold the same view models as _simulations;
        /// RemoveSimulation looks a view model up here and then finds its position in _simulations,
        /// and the key list is handed to the factory when a new simulation is created.
        /// </summary>
        private readonly Dictionary<long, GenericDeviceViewModel> _deviceCollection = new Dictionary<long, GenericDeviceViewModel>();

        #region commands

        private ICommand _getClearSimulationRelayCommand;
        private ICommand _getEnableConnectionsRelayCommand;
        private ICommand _getDisableConnectionsRelayCommand;
        private ICommand _getAddSimulationRelayCommand;
        private ICommand _getRemoveSimulatorRelayCommand;
        private ICommand _getSaveSimulationsRelayCommand;
        private ICommand _getSaveDefaultSimulationsRelayCommand;
        private ICommand _getLoadSimulationsRelayCommand;
        private ICommand _getEnableSelectedSimulatorRelayCommand;
        private ICommand _getDisableSelectedSimulatorRelayCommand;

        public ICommand ClickClearSimulationCommand
        {
            // Each command property builds its RelayCommand on first read and returns that same
            // instance afterwards, so bindings keep a stable reference.
            get { return _getClearSimulationRelayCommand ?? (_getClearSimulationRelayCommand = new RelayCommand(ClearSimulations)); }
        }

        public ICommand ClickAddSimulationCommand
        {
            get { return _getAddSimulationRelayCommand ?? (_getAddSimulationRelayCommand = new RelayCommand(AddSimulation)); }
        }

        public ICommand ClickEnableConnectionsCommand
        {
            get { return _getEnableConnectionsRelayCommand ?? (_getEnableConnectionsRelayCommand = new RelayCommand(EnableConnections)); }
        }

        public ICommand ClickDisableConnectionsCommand
        {
            get { return _getDisableConnectionsRelayCommand ?? (_getDisableConnectionsRelayCommand = new RelayCommand(DisableConnections)); }
        }

        public ICommand ClickRemoveSimulationCommand
        {
            get { return _getRemoveSimulatorRelayCommand ?? (_getRemoveSimulatorRelayCommand = new RelayCommand(RemoveSimulation)); }
        }

        public ICommand ClickSaveSimulationsCommand
        {
            get { return _getSaveSimulationsRelayCommand ?? (_getSaveSimulationsRelayCommand = new RelayCommand(SaveSimulations)); }
        }

        public ICommand ClickSaveDefaultSimulationsCommand
        {
            get { return _getSaveDefaultSimulationsRelayCommand ?? (_getSaveDefaultSimulationsRelayCommand = new RelayCommand(SaveDefaultSimulations)); }
        }

        public ICommand ClickLoadSimulationsCommand
        {
            get { return _getLoadSimulationsRelayCommand ?? (_getLoadSimulationsRelayCommand = new RelayCommand(LoadSimulations)); }
        }

        public ICommand ClickEnableSelectedSimulationCommand
        {
            get { return _getEnableSelectedSimulatorRelayCommand ?? (_getEnableSelectedSimulatorRelayCommand = new RelayCommand(EnableSelecteSimulation)); }
        }


        public ICommand ClickDisableSelectedSimulationCommand
        {
            get { return _getDisableSelectedSimulatorRelayCommand ?? (_getDisableSelectedSimulatorRelayCommand = new RelayCommand(DisableSelecteSimulation)); }
        }

        #endregion commands

        private ObservableCollection<GenericDeviceViewModel> _simulations;
        private GenericDeviceViewModel _selectedSimulation;
        private string _simulationsPath;
        public ICreateSimulationFactory CreateSimulationFactory { get; set; }

        /// <summary>
        /// Backing value for ConnectionsEnabled; it is true when at least one device view model has
        /// ConnectionEnabled set.
        /// </summary>
        private bool _connectionsRunning;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceManagerViewModel"/> class.
        /// </summary>
        public DeviceManagerViewModel()
        {
            // Created in the constructor so that SelectedSimulation and AreAnySimulationsRunning
            // can read the collection before Initialize runs.
            Simulations = new ObservableCollection<GenericDeviceViewModel>(new List<GenericDeviceViewModel>());
        }

        public void Initialize()
        {
            // With no devices held yet, every ID in the settings counts as an add, so
            // CreateSimulationFactory must be set before this call.
            LoadSimulations(SimulationSettings.Instance);
        }

        public void SetMessageSink(IPipeServerMessageSink sink)
        {
            _sink = sink;
        }

        #region Simulations

        private void AddSimulation()
        {
            // The factory gets the IDs already in use; a null result is ignored by the overload
            // that takes a view model.
            GenericDeviceViewModel genericDeviceViewModel = CreateSimulationFactory.CreateSimulation(_deviceCollection.Keys.ToList());
            AddSimulation(genericDeviceViewModel);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "ConnectionEnabled")
            {
                // Recomputed on every ConnectionEnabled change, e.g. two devices with one enabled
                // gives true, and disabling that one gives false.
                ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);
            }
        }

        private void EnableSelecteSimulation()
        {
            SelectedSimulation?.EnableConnection();
        }

        private void DisableSelecteSimulation()
        {
            SelectedSimulation?.DisableConnection();
        }

        /// <summary>
        /// Registers the device of a known ID with the manager again; unknown IDs are ignored and
        /// the manager's return value is discarded.
        /// </summary>
        public void EnableConnection(long deviceID)
        {
            if (_deviceCollection.ContainsKey(deviceID))
            {
                GenericDeviceViewModel gdvm = _deviceCollection[deviceID];
                if (gdvm != null)
                {
                    _manager.AddSimulation(gdvm.Device);
                }
            }
        }

        public void ClearAllOutput()
        {
            foreach (KeyValuePair<long, GenericDeviceViewModel> deviceViewModel in _deviceCollection)
            {
                deviceViewModel.Value.ClearOutput();
            }
        }

        /// <summary>
        /// Unregisters the device from the manager but keeps its view model in both collections, so
        /// EnableConnection can register it again later.
        /// </summary>
        public void DisableConnection(long deviceID)
        {
            if (_deviceCollection.ContainsKey(deviceID))
            {
                GenericDeviceViewModel gdvm = _deviceCollection[deviceID];
                if (gdvm != null)
                {
                    _manager.RemoveSimulation(deviceID);
                }
            }
        }

        private void AddSimulation(XmlSimulation xmlSimulation)
        {
            GenericDeviceViewModel genericDeviceViewModel = CreateSimulationFactory.CreateSimulation(xmlSimulation);
            if (genericDeviceViewModel != null)
            {
                AddSimulation(genericDeviceViewModel);
            }
        }

        private void AddSimulation(GenericDeviceViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            // Nothing is stored or subscribed unless the manager accepts the device. Subscribing
            // before Initialize(this) means a ConnectionEnabled change raised during
            // initialization already updates ConnectionsEnabled.
            if (_manager.AddSimulation(viewModel.Device))
            {
                _deviceCollection[viewModel.DeviceID] = viewModel;
                _simulations.Add(viewModel);
                viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                viewModel.Initialize(this);
                ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);
                // The newly added simulation becomes the selection.
                SelectedSimulation = viewModel;
            }
        }

        private void DisableConnections()
        {
            foreach (KeyValuePair<long, GenericDeviceViewModel> deviceViewModel in _deviceCollection)
            {
                deviceViewModel.Value.DisableConnection();
            }
        }

        private void EnableConnections()
        {
            foreach (KeyValuePair<long, GenericDeviceViewModel> deviceViewModel in _deviceCollection)
            {
                deviceViewModel.Value.EnableConnection();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [connections enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [connections enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool ConnectionsEnabled
        {
            get
            {
                return _connectionsRunning;
            }
            set
            {
                _connectionsRunning = value;
                RaisePropertyChanged(() => ConnectionsEnabled);
            }
        }

        public void ClearSimulations()
        {
            
            // Here "running" means any device reports IsConnected; if so the user is told and
            // nothing is removed.
            if (AreAnySimulationsRunning())
            {
                MessageBox.Show("Cannot clear list when simulations are running",
                    "Simulation Running",
                    MessageBoxButton.OK);
                return;
            }

            // Removal goes by repeatedly taking the first key, because the dictionary cannot be
            // changed while it is being enumerated.
            while (_deviceCollection.Count > 0)
            {
                RemoveSimulation(_deviceCollection.First().Key);
            }
            SelectedSimulation = null;
        }

        private void RemoveSimulation()
        {
            if (SelectedSimulation != null)
            {
                long id = SelectedSimulation.DeviceID;
                RemoveSimulation(id);
            }
        }

        private void RemoveSimulation(long deviceID)
        {
            if (_deviceCollection.ContainsKey(deviceID))
            {
                GenericDeviceViewModel toRemove = _deviceCollection[deviceID];
                string message = "Simulation for " + deviceID + " is running" + Environment.NewLine + "Do you still want to remove it?";
                // The prompt is shown only when the manager reports the simulation as running;
                // answering No leaves everything unchanged.
                if (_manager.SimulationRunning(deviceID) &&
                    MessageBox.Show(message, "Simulation Running", MessageBoxButton.YesNo) ==
                    MessageBoxResult.No)
                {
                    return;
                }

                // Teardown runs in this order: the view model is uninitialized and unsubscribed,
                // the manager drops the device, and then both collections drop it.
                toRemove.Uninitialize();
                toRemove.PropertyChanged -= ViewModelOnPropertyChanged;
                _manager.RemoveSimulation(deviceID);
                // get index and move selected appropriately
                int index = _simulations.IndexOf(_deviceCollection[deviceID]);
                _simulations.Remove(_deviceCollection[deviceID]);
                _deviceCollection.Remove(deviceID);

                // The item that moves into the removed slot becomes selected, otherwise the new
                // last item, otherwise null. Removing B from [A,B,C] at index 1 selects C;
                // removing C at index 2 leaves count 2, so B is selected.
                SelectedSimulation = index < _simulations.Count ? _simulations[index] : _simulations.LastOrDefault();
                ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);
            }
        }

        /// <summary>
        /// Saves the simulations.
        /// </summary>
        private void SaveDefaultSimulations()
        {
            _manager.SaveDefaultSimulations();
        }

        /// <summary>
        /// Gets or sets the sequence path.
        /// </summary>
        /// <value>
        /// The sequence path.
        /// </value>
        public string SequencePath
        {
            get { return _simulationsPath; }
            set
            {
                _simulationsPath = value;
                RaisePropertyChanged(() => SequencePath);
            }
        }

        /// <summary>
        /// Saves the simulations.
        /// </summary>
        private void SaveSimulations()
        {
            // The folder under the user's Documents named by App.Company and App.ApplicationName
            // is created if missing and used as the dialog's starting folder.
            string startPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            if (!Directory.Exists(startPath))
            {
                Directory.CreateDirectory(startPath);
            }

            string fileName;
            // When SequencePath is set the file is written there with no dialog. Inside this
            // branch SequencePath is empty, so the suggested name is Simulations; the chosen name
            // is not stored back into SequencePath.
            if (string.IsNullOrEmpty(SequencePath))
            {
                SaveFileDialog saveDialog = new SaveFileDialog
                {
                    CheckPathExists = true,
                    CheckFileExists = false,
                    FileName = string.IsNullOrEmpty(SequencePath) ? "Simulations" : SequencePath,
                    DefaultExt = ".Simulations",
                    Filter = "Kinesis Simulations|*.Simulations",
                    InitialDirectory = startPath
                };
                if (saveDialog.ShowDialog() != true)
                {
                    return;
                }

                fileName = saveDialog.FileName;
            }
            else
            {
                fileName = SequencePath;
            }

            _manager.SaveSimulations(fileName);
        }

        /// <summary>
        /// Loads the simulations.
        /// </summary>
        private void LoadSimulations()
        {
            string startPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            if (!Directory.Exists(startPath))
            {
                Directory.CreateDirectory(startPath);
            }
            // The suggested name reads _simulationsPath, the same field that backs SequencePath.
            OpenFileDialog loadDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                FileName = string.IsNullOrEmpty(_simulationsPath) ? "Simulations" : _simulationsPath,
                DefaultExt = ".Simulations",
                Filter = "Kinesis Sequence|*.Simulations",
                InitialDirectory = startPath
            };
            if (loadDialog.ShowDialog() != true)
            {
                return;
            }

            // Only when the manager reports a successful load is the device list rebuilt from
            // SimulationSettings.Instance.
            if (_manager.LoadSimulations(loadDialog.FileName))
                LoadSimulations(SimulationSettings.Instance);
        }

        private void LoadSimulations(SimulationSettings simulationSettings)
        {

            // Example: current IDs {1,2} and loaded {2,3} remove 1 and add 3, while 2 keeps its
            // existing view model. Two loaded entries with the same ID make ToDictionary throw
            // ArgumentException.
            List<long> currentIDs = _deviceCollection.Keys.ToList();
            Dictionary<long, XmlSimulation> loadedSimulations = 
                simulationSettings.SimulationCollection.Simulations.ToDictionary(
                    item => item.ID, 
                    item => item);

            // remove all that are there now but not in loaded list
            List<long> removes = currentIDs.Except(loadedSimulations.Keys).ToList();
            // add all in the load list that are not running
            Dictionary<long, XmlSimulation> adds = loadedSimulations.Where(item => !currentIDs.Contains(item.Key)).ToDictionary(item => item.Key, item => item.Value);
            foreach (long id in removes)
            {
                // Each removal may prompt, and a declined prompt leaves that device in place.
                RemoveSimulation(id);
            }

            foreach (KeyValuePair<long, XmlSimulation> keyValuePair in adds)
            {
                AddSimulation(keyValuePair.Value);
            }

            // After reconciling, the selection is reset to the first simulation, or null if there
            // is none.
            SelectedSimulation = Simulations.FirstOrDefault();

        }

        public bool AreAnySimulationsRunning()
        {
            if (_simulations == null)
                return false;
            // Uses Device.IsConnected, whereas RemoveSimulation asks the manager's
            // SimulationRunning.
            return _simulations.Any(item => item.Device.IsConnected);
        }

        #endregion Simulations

        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        public ObservableCollection<GenericDeviceViewModel> Simulations
        {
            get
            {
                return _simulations;
            }
            set
            {
                _simulations = value;
                RaisePropertyChanged(() => Simulations);
            }
        }

        /// <summary>
        /// Gets or sets the selected device.
        /// </summary>
        /// <value>
        /// The selected device.
        /// </value>
        public GenericDeviceViewModel SelectedSimulation
        {
            // When nothing is selected the getter falls back to the first simulation and stores
            // it, so reading after setting null returns the first item if any exists.
            get { return _selectedSimulation ?? (_selectedSimulation = Simulations.FirstOrDefault()); }
            set
            {
                _selectedSimulation = value;
                RaisePropertyChanged(() => SelectedSimulation);
            }
        }

        /// <summary>
        /// Reads the field, not the property, so it is false until a selection has been stored,
        /// even when the getter would fall back to the first simulation.
        /// </summary>
        public bool CanRemove => _selectedSimulation != null;

        public DeviceManager Model
        {
            get { return _manager; }
        }
    }
}
