/*
 * Two view models link the WPF views to the simulator back end. DeviceManagerServerViewModel
 * builds a DeviceManagerServer from a simulator source and forwards start and close requests to
 * it. As a pipe message sink, it turns traffic and status callbacks into prefixed text lines in a
 * bound list. DeviceManagerViewModel keeps a dictionary keyed by device ID and an observable list
 * of device view models, and keeps both in step with a DeviceManager. It adds, removes and enables
 * simulations, saves and loads them through file dialogs, and syncs them with
 * SimulationSettings.Instance. ConnectionsEnabled is recomputed whenever a device's
 * ConnectionEnabled changes or the set of devices changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    /// <summary>
    /// Receives pipe callbacks, possibly on non-UI threads, and collects them into one UI-bound
    /// log; it also owns the server model it starts and stops.
    /// </summary>
    public class DeviceManagerServerViewModel : BaseViewModel, IPipeServerMessageSink
    {
        private readonly DeviceManagerServer _manager;
        /// <summary>
        /// Null until SimulatorOutput is assigned. AppendMessages adds to it without a check, so it
        /// must be set before the first message arrives.
        /// </summary>
        private ObservableCollection<string> _simulatorOutput;

        public DeviceManagerServerViewModel(ISimulatorCollection simulatorSource)
        {
            // The server is created once, here, and the same instance is exposed through Model.
            _manager = new DeviceManagerServer(simulatorSource);
        }

        public void Initialize()
        {
        }

        public void ShutDown()
        {
        }      

        public ObservableCollection<string> SimulatorOutput
        {
            get { return _simulatorOutput; }
            set
            {
                _simulatorOutput = value;
                RaisePropertyChanged(()=>SimulatorOutput);
            }
        }

        public DeviceManagerServer Model
        {
            get { return _manager; }
        }

        /// <summary>
        /// Shared by all four pipe callbacks. Each callback only chooses a prefix, and this method
        /// does the thread hand-off and trimming.
        /// </summary>
        private void AppendMessages(string message)
        {
            // With no WPF Application there is no dispatcher to marshal onto, so the message is
            // dropped.
            if (Application.Current == null) 
                return;

            // BeginInvoke queues the update without blocking the calling pipe thread. The bound
            // collection is then changed only on the UI thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                SimulatorOutput.Add(message);

                while (SimulatorOutput.Count > 1000)
                {
                    SimulatorOutput.RemoveAt(0);
                }
            }));            
        }

       /// <summary>
        /// Event fires when a message is received via a PipeServer
        /// <para>Receives Messages from the TXD pin</para>
        /// </summary>
        /// <param name="sender">PipeClient</param>
        /// <param name="str">Data Received from RXD</param>
        public void PipeServerOnPipeMessageReceived(object sender, string str)
        {
            AppendMessages("Rx: " + str);
        }


        /// <summary>
        /// Event fires when a message from a PipeClient is sent
        /// <para>Received data from PipeClient</para>
        /// <para>Sends messages back to the PipeClient on its RXD pin</para>
        /// </summary>
        /// <param name="sender">PipeServer</param>
        /// <param name="str">Data Received via TXD</param>
        public void PipeClientOnPipeMessageReceived(object sender, string str)
        {
            AppendMessages("Tx: " + str);
        }

        public void PipeClientOnPipeUpdate(object sender, StatusType? status, MessageType message)
        {
            // A null status still adds a line, reading just "Client Status: " with nothing after
            // it.
            AppendMessages("Client Status: " + (status.HasValue ? status.Value.ToString() : ""));
        }

        public void PipeServerOnPipeUpdate(object sender, StatusType? status, MessageType message)
        {
            // As for the client, a null status gives the bare "Server Status: " prefix.
            AppendMessages("Server Status: " + (status.HasValue ? status.Value.ToString() : ""));
        }

        public void StartServer()
        {
            _manager.StartServer();
        }

        public void EndServer()
        {
            _manager.CloseServers();
        }
    }

    public partial interface IGenericDeviceViewModelOwner
    {
        /// <summary>
        /// DeviceManagerViewModel implements these and passes itself to each device view model's
        /// Initialize. The device view models can then reach back to it by device ID.
        /// </summary>
        void ClearAllOutput();
        void EnableConnection(long deviceID);
        void DisableConnection(long deviceID);
    }

    /// <summary>
    /// Keeps _deviceCollection, Simulations and the DeviceManager consistent. An entry is listed
    /// only after the manager accepts its device, and removal takes it out of the manager and both
    /// collections.
    /// </summary>
    public class DeviceManagerViewModel : BaseViewModel, IGenericDeviceViewModelOwner
    {
        #region Fields

        /// <summary>
        /// Created with the view model and exposed through Model; every add, remove, save and load
        /// goes through it.
        /// </summary>
        private readonly DeviceManager _manager = new DeviceManager();
       
        /// <summary>
        /// Lookup by DeviceID over the same view models that Simulations holds for binding. Both
        /// collections are updated together in AddSimulation and RemoveSimulation.
        /// </summary>
        private readonly Dictionary<long, GenericDeviceViewModel> _deviceCollection = new Dictionary<long, GenericDeviceViewModel>();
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
        private IPipeServerMessageSink _sink;
        private ObservableCollection<GenericDeviceViewModel> _simulations;
        private GenericDeviceViewModel _selectedSimulation;
        private string _simulationsPath;
        private bool _connectionsRunning;
        #endregion

        #region Properties
        #region RelayCommands

        public ICommand ClickClearSimulationCommand
        {
            // Each command is built on first read and then cached, so bindings always get the same
            // instance. The other command properties follow the same pattern.
            get { return _getClearSimulationRelayCommand ?? (_getClearSimulationRelayCommand = new RelayCommand(ClearSimulations)); }
        }

        public ICommand ClickAddSimulationCommand
        {
            get { return _getAddSimulationRelayCommand ?? (_getAddSimulationRelayCommand= new RelayCommand(AddSimulation)); }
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
            get
            {
                return _getEnableSelectedSimulatorRelayCommand ??
                       (_getEnableSelectedSimulatorRelayCommand = new RelayCommand(EnableSelecteSimulation));
            }
        }

        public ICommand ClickDisableSelectedSimulationCommand
        {
            get
            {
                return _getDisableSelectedSimulatorRelayCommand ??
                       (_getDisableSelectedSimulatorRelayCommand = new RelayCommand(DisableSelecteSimulation));
            }
        }

        #endregion

        /// <summary>
        /// Must be assigned before Initialize or an add command runs, because both AddSimulation
        /// overloads call it without a null check.
        /// </summary>
        public ICreateSimulationFactory CreateSimulationFactory { get; set; }
        #endregion

        #region Constructor
        public DeviceManagerViewModel()
        {
            // Starts with an empty list, so SelectedSimulation and the add and remove paths have a
            // collection to work on before anything loads.
            Simulations = new ObservableCollection<GenericDeviceViewModel>(new List<GenericDeviceViewModel>());
        }



        #endregion
        #region Methods
        public void Initialize()
        {
            // Builds the initial list from the settings singleton; on first call every ID there is
            // new, so every simulation is added.
            LoadSimulations(SimulationSettings.Instance);
        }

        public void SetMessageSink(IPipeServerMessageSink sink)
        {
            _sink = sink;
        }

        private void AddSimulation()
        {
            // Gives the factory the list of IDs already in _deviceCollection. The result goes
            // through the same acceptance check as loaded simulations.
            var newSim = CreateSimulationFactory.CreateSimulation(_deviceCollection.Keys.ToList());
            AddSimulation(newSim);
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only ConnectionEnabled changes matter here. The flag becomes true when at least one
            // device reports an enabled connection.
            if (propertyChangedEventArgs.PropertyName == "ConnectionEnabled")
            {
                ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);
            }
        }

        /// <summary>
        /// Enables the Selected Simulator from the DataGrid
        /// </summary>
        private void EnableSelecteSimulation()
        {
            if (SelectedSimulation != null)
                SelectedSimulation.EnableConnection();
        }

        /// <summary>
        /// Disables the SelectedSimulator from the DataGrid
        /// </summary>
        private void DisableSelecteSimulation()
        {
            if (SelectedSimulation != null)
                SelectedSimulation.DisableConnection();
        }

        /// <summary>
        /// Enables a Simulator from its Device ID
        /// </summary>
        /// <param name="deviceID">Device ID of Simulation</param>
        public void EnableConnection(long deviceID)
        {
            // Unknown IDs are ignored. A known device is handed to the manager again, and the
            // manager's boolean result is not checked.
            if (_deviceCollection.ContainsKey(deviceID))
            {
                var viewModel = _deviceCollection[deviceID];

                if (viewModel != null)
                    _manager.AddSimulation(viewModel.Device);
            }
        }

        /// <summary>
        /// Tells every device view model in the dictionary to clear its own output.
        /// </summary>
        public void ClearAllOutput()
        {
            foreach (var kvp in _deviceCollection)
            {
                kvp.Value.ClearOutput();
            }
        }

        /// <summary>
        /// Disables a Simulator from its Device ID
        /// </summary>
        /// <param name="deviceID">Device ID of the Simulator</param>
        public void DisableConnection(long deviceID)
        {
            // Takes the device out of the manager but leaves its view model listed, so
            // EnableConnection can hand it back later.
            if (_deviceCollection.ContainsKey(deviceID))
            {
                var viewModel = _deviceCollection[deviceID];
                if (viewModel != null)
                {
                    _manager.RemoveSimulation(deviceID);
                }                
            }
        }

        /// <summary>
        /// Adds a Simulator to the collection
        /// </summary>
        /// <param name="xmlSimulation">Simulator loaded from an XML</param>
        /// <returns>True if the simulation was created</returns>
        private bool AddSimulation (XmlSimulation xmlSimulation)
        {
            // The factory may return null for an entry it cannot build. That comes back as false,
            // so LoadSimulations can show one combined error.
            var newSim = CreateSimulationFactory.CreateSimulation(xmlSimulation);

            if (newSim != null)
            {
                AddSimulation(newSim);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a simulation with the provided View Model to the manager
        /// </summary>
        private void AddSimulation(GenericDeviceViewModel viewModel)
        {
            if (viewModel != null)
            {
                // If the manager refuses the device, the view model is neither listed nor hooked
                // up.
                if (_manager.AddSimulation(viewModel.Device))
                {
                    // The indexer overwrites any entry already stored under the same DeviceID
                    // instead of throwing.
                    _deviceCollection[viewModel.DeviceID] = viewModel;

                    Simulations.Add(viewModel);
                    // Subscribing before Initialize means any ConnectionEnabled change raised
                    // during initialization already updates ConnectionsEnabled.
                    viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                    viewModel.Initialize(this) ;

                    ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);

                    // The newly added simulation becomes the selection. During a load, this is
                    // replaced by the first entry at the end.
                    SelectedSimulation = viewModel;
                }
            }
        }

        /// <summary>
        /// Disable all Devices in the collection
        /// </summary>
        private void DisableConnections()
        {
            // Works through each device view model instead of the manager directly, so each view
            // model updates its own state.
            foreach (var kvp in _deviceCollection)
            {
                kvp.Value.DisableConnection();
            }
        }

        /// <summary>
        /// Enable all Devices in the collection
        /// </summary>
        private void EnableConnections()
        {
            // Like DisableConnections, it goes device by device through each view model's
            // EnableConnection.
            foreach (var kvp in _deviceCollection)
            {
                kvp.Value.EnableConnection();
            }
        }

        /// <summary>
        /// Property indicates if any Devices in the the collection have been enabled.
        /// </summary>
        public bool ConnectionsEnabled
        {
            get { return _connectionsRunning; }
            set
            {
                _connectionsRunning = value;
                RaisePropertyChanged(()=>ConnectionsEnabled);
            }
        }

        /// <summary>
        /// Clears the collection of all Devices and refreshes the DataGrid
        /// </summary>
        public void ClearSimulations()
        {
            // Refuses when any device reports IsConnected, as checked by AreAnySimulationsRunning.
            if (AreAnySimulationsRunning())
            {
                MessageBox.Show("Cannot clear list when simulations are running", "Simulation Running", MessageBoxButton.OK);
                return;
            }

            // Reads First() on each pass instead of using foreach, because RemoveSimulation
            // deletes from the dictionary and changing it during enumeration would throw.
            while (_deviceCollection.Count > 0)
                RemoveSimulation(_deviceCollection.First().Key);

            SelectedSimulation = null;
        }

        /// <summary>
        /// Removes the SelectedSimulation from the collection and refreshes the DataGrid
        /// </summary>
        private void RemoveSimulation()
        {
            if (SelectedSimulation != null)
            {
                var deviceid = SelectedSimulation.DeviceID; //stop use going null if selection changes during run
                RemoveSimulation(deviceid);
            }
        }

        /// <summary>
        /// Removes the ref simulation from the collection and refreshes the DataGrid
        /// </summary>
        /// <param name="deviceID">DeviceID of the Simulator to remove</param>
        private void RemoveSimulation(long deviceID)
        {
            if (_deviceCollection.ContainsKey(deviceID))
            {
                var viewModel = _deviceCollection[deviceID];

                // Built before the check, but shown only when the manager reports this ID as
                // running. Answering No keeps the simulation.
                string msg = "Simulation for " + deviceID.ToString() + " is running" + Environment.NewLine + "Do you still want to remove it?";

                if (_manager.SimulationRunning(deviceID) && MessageBox.Show(msg, "Simulation Running", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    return;
                
                // Teardown order: uninitialize the view model, unhook the handler, remove from the
                // manager, then remove from both collections. The dictionary goes last because the
                // earlier steps look the view model up in it.
                viewModel.Uninitialize();

                viewModel.PropertyChanged -= ViewModelOnPropertyChanged;

                _manager.RemoveSimulation(deviceID);

                // The index is taken before removal so the selection moves to the item that slides
                // into that slot. For example, removing B at index 1 of [A,B,C] selects C;
                // removing C at index 2 of [A,B,C] gives index 2, which is not below the new count
                // of 2, so B is selected; an empty list gives null.
                int index = _simulations.IndexOf(_deviceCollection[deviceID]);
                
                _simulations.Remove(_deviceCollection[deviceID]);

                _deviceCollection.Remove(deviceID);

                SelectedSimulation = index < _simulations.Count ? _simulations[index] : _simulations.LastOrDefault();

                // Recomputed because the removed device may have been the only enabled one.
                ConnectionsEnabled = _deviceCollection.Any(item => item.Value.ConnectionEnabled);
            }
        }

        /// <summary>
        /// Saves all simulators to the default simulation file
        /// </summary>
        private void SaveDefaultSimulations()
        {
            _manager.SaveDefaultSimulations();
        }


        /// <summary>
        /// The path of the simulation XML which is currently being used
        /// </summary>
        public string SequencePath
        {
            get { return _simulationsPath; }
            set
            {
                _simulationsPath = value;
                RaisePropertyChanged(()=> SequencePath);
            }
        }

        /// <summary>
        /// Saves the collection of simulations to an XML file
        /// </summary>
        private void SaveSimulations()
        {

            //Load User Folder
            string appFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            // The settings folder is Documents/App.Company/App.ApplicationName. It is created if
            // missing, and any failure to create it shows a message and aborts the save.
            if (!System.IO.Directory.Exists(appFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(appFolder);
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\" - Access is restricted", "Save Simulations Error");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\" - " + ex.Message, "Save Simulations Error");
                    return;
                }

                // Checked again after CreateDirectory returns, and the save aborts if the folder
                // is still missing.
                if (!System.IO.Directory.Exists(appFolder))
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\"", "Save Simulations Error");
                    return;
                }
            }

            string path;

            // Asks for a path only when SequencePath is empty. Otherwise the save goes straight to
            // SequencePath with no prompt. Inside this branch the FileName condition is always
            // true, so it is always "Simulations".
            if (string.IsNullOrEmpty(SequencePath))
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
                {
                    CheckPathExists = true,
                    CheckFileExists = false,
                    FileName = string.IsNullOrEmpty(SequencePath) ? "Simulations" : SequencePath,
                    DefaultExt = ".Simulations",
                    Filter = "Kinesis Simulations|*.Simulations",
                    InitialDirectory = appFolder
                };

                // If the dialog is cancelled or closed, ShowDialog returns false or null, which
                // aborts the save.
                if (!dialog.ShowDialog().GetValueOrDefault(false)) return;
                path = dialog.FileName;
            }
            else
            {
                path = SequencePath;
            }

            _manager.SaveSimulations(path);        
        }

        /// <summary>
        /// Opens a Dialog to load simulations from an XML
        /// </summary>
        private void LoadSimulations()
        {
            //Load User Folder
            string appFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);
            // The same folder preparation as in SaveSimulations, except that errors carry a load
            // title.
            if (!System.IO.Directory.Exists(appFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(appFolder);
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\" - Access is restricted", "Load Simulations Error");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\" - " + ex.Message, "Load Simulations Error");
                    return;
                }

                if (!System.IO.Directory.Exists(appFolder))
                {
                    MessageBox.Show("Unable to create directory \"" + appFolder + "\"", "Load Simulations Error");
                    return;
                }
            }

            // CheckFileExists keeps the dialog from returning a path to a file that does not
            // exist. The last used path, if any, is offered first.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = true,
                FileName = string.IsNullOrEmpty(_simulationsPath) ? "Simulations" : _simulationsPath,
                DefaultExt = ".Simulations",
                Filter = "Kinesis Sequence|*.Simulations",
                InitialDirectory = appFolder
            };

            var result = dialog.ShowDialog();
            if (result.GetValueOrDefault(false))
            {
                // The lists are resynchronized from SimulationSettings.Instance only when the
                // manager reports that the file loaded.
                if (_manager.LoadSimulations(dialog.FileName))
                    LoadSimulations(SimulationSettings.Instance);
            }
        }

        /// <summary>
        /// Synchronizes the simulations with those held in the settings
        /// </summary>
        /// <param name="simulationSettings">Settings holding the simulations to use</param>
        private void LoadSimulations(SimulationSettings simulationSettings)
        {
            // Syncs by ID only. For example, current {1,2} and settings {2,3} remove 1 and add 3,
            // while 2 keeps its existing view model even if its settings entry differs.
            List<long> currentIDs = _deviceCollection.Keys.ToList();

            // Duplicate IDs in the settings make ToDictionary throw ArgumentException before
            // anything is removed or added.
            Dictionary<long, XmlSimulation> collect = simulationSettings.SimulationCollection.Simulations.ToDictionary(item => item.ID, item => item);

            //Determine existing Simulations to remove
            List<long> idsToRemove = currentIDs.Except(collect.Keys).ToList();

            //and just get the simulations from the non-existing list
            var idsToAdd = collect.Where(item => !currentIDs.Contains(item.Key)).ToDictionary(item => item.Key, item=>item.Value);

            // Combined with &=, so one failed entry does not stop the others from being tried. All
            // failures lead to a single message box.
            bool simsOk = true;
            //cleanup list
            foreach (var d in idsToRemove)
            {
                 // Each removal may ask for confirmation when its simulation is running. A No
                 // answer leaves that ID in place even though the settings no longer hold it.
                 RemoveSimulation(d);
            }

            foreach (var kvp in idsToAdd)
            {
                simsOk &= AddSimulation(kvp.Value);
            }

            if (!simsOk)
            {
                MessageBox.Show("One or more simulations experienced an unexpected error during startup and are unavailable.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // After a sync the first entry is selected, or null if the list is empty.
            SelectedSimulation = Simulations.FirstOrDefault();
        }

        public bool AreAnySimulationsRunning()
        {
            if (_simulations == null) 
                return false;

            // "Running" here means a device's IsConnected. RemoveSimulation instead asks the
            // manager's SimulationRunning.
            return _simulations.Any(item => item.Device.IsConnected);
        }
        #endregion

        public ObservableCollection<GenericDeviceViewModel> Simulations 
        { 
            get { return _simulations; } 
            set
            {
                _simulations = value;
                RaisePropertyChanged(()=>Simulations);
            }
        }

        public GenericDeviceViewModel SelectedSimulation
        {
            // An empty selection falls back to the first simulation and stores it. After setting
            // null, reading returns the first entry again, unless the list is empty.
            get { return _selectedSimulation ?? (_selectedSimulation = Simulations.FirstOrDefault()); }
            set 
            {
                _selectedSimulation = value;
                RaisePropertyChanged(()=>SelectedSimulation);
            }
        }

        public bool CanRemove
        {
            // Reads the field directly, so it skips the getter's fallback and is true only after a
            // selection has actually been stored.
            get  {return (_selectedSimulation!=null);}
        }

        public DeviceManager Model
        {
            get { return _manager; }
        }
    }
}
