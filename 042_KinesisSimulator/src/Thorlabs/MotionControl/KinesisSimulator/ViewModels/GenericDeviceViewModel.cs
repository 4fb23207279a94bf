/*
 * Presents one simulated device to a WPF view: identity properties read from the device, a
 * scrolling log of device messages, a connection status string, and commands to clear, copy or
 * save the log and to enable or disable the connection. Initialize stores the owner, marks the
 * connection enabled, creates the output collection, initializes the device and subscribes to its
 * message and status events. Uninitialize undoes these steps. Device events can arrive off the UI
 * thread, so they are posted to the application dispatcher before they touch bound state.
 * Connection toggles go through the owner, and subclasses see them through
 * UpdateConnectionEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Text;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;



namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericDeviceViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// The device given to the constructor; the identity properties read it on every access,
        /// and Initialize and Uninitialize skip all device work when it is null.
        /// </summary>
        private readonly GenericDeviceBase _simulation;

        /// <summary>
        /// Log lines shown in the view. Each Initialize that has a device replaces the collection,
        /// and AppendMessages caps it at the newest 1000 entries. The clear, append, copy and save
        /// paths touch it under _lockObject.
        /// </summary>
        private ObservableCollection<StringViewModel> _simulatorOutput;

        private bool _connectionEnabled;
        private string _status;
        private StatusType _clientStatus;
        
        /// <summary>
        /// While true, messages arriving from the device are thrown away rather than queued, so
        /// un-pausing does not bring them back.
        /// </summary>
        private bool _pauseOutput;

        /// <summary>
        /// Set by Initialize and cleared by Uninitialize; EnableConnection and DisableConnection
        /// call it directly, so they rely on Initialize having run.
        /// </summary>
        private IGenericDeviceViewModelOwner _owner;

        private ICommand _getClearOutputRelayCommand;
        private ICommand _getClearAllOutputRelayCommand;
        private ICommand _getEnableConnectionRelayCommand;
        private ICommand _getDisableConnectionRelayCommand;
        private ICommand _getSaveLogRelayCommand;
        private ICommand _getCopyToClipboardRelayCommand;

        #endregion Fields

        #region Command

        /// <summary>
        /// Gets the Clear Output command.
        /// </summary>
        public ICommand ClickClearOutputCommand
        {
            // Each command is built on first access and then cached, so the view always binds to
            // the same instance.
            get { return _getClearOutputRelayCommand ?? (_getClearOutputRelayCommand = 
                new RelayCommand(ClearOutput)); }
        }

        public ICommand ClickClearAllOutputCommand
        {
            get { return _getClearAllOutputRelayCommand ?? (_getClearAllOutputRelayCommand = 
                new RelayCommand(ClearAllOutput)); }
        }

        public ICommand ClickEnableConnectionCommand
        {
            get { return _getEnableConnectionRelayCommand ?? (_getEnableConnectionRelayCommand = 
                new RelayCommand(EnableConnection)); }
        }

        public ICommand ClickDisableConnectionCommand
        {
            get { return _getDisableConnectionRelayCommand ?? (_getDisableConnectionRelayCommand = 
                new RelayCommand(DisableConnection)); }
        }

        public ICommand ClickCopyToClipboardCommand
        {
            // The parameter chooses which lines are used: "1" means every line, and any other
            // value means only selected lines. The save command uses the same convention.
            get { return _getCopyToClipboardRelayCommand ?? (_getCopyToClipboardRelayCommand = 
                new RelayCommand<string>(CopyToClipboard)); }
        }

        /// <summary>
        /// Gets the Save Log command.
        /// </summary>
        public ICommand ClickSaveLogCommand
        {
            get { return _getSaveLogRelayCommand ?? (_getSaveLogRelayCommand = 
                new RelayCommand<string>(SaveLog)); }
        }
        #endregion Command

        public GenericDeviceViewModel(GenericDeviceBase simulation)
        {
            // UpdateStatus reads only _clientStatus, so it can run before the device is assigned;
            // the status text starts as "Disconnected".
            _clientStatus = StatusType.Disconnected;
            UpdateStatus();
            _simulation = simulation;
        }

        public GenericDeviceBase Device
        {
            get { return _simulation; }
        }

        public Int64 DeviceID { get { return _simulation.DeviceID; } }
        public string DeviceName { get { return _simulation.DeviceName; } }
        public string SerialNumber { get { return _simulation.SerialNumber; } }
        public int DeviceType { get { return _simulation.DeviceType; } }

        public string Status { get { return _status; } }

        public void ClearOutput()
        {
            lock (_lockObject)
            {
                // The collection exists only after Initialize has run with a device. The lock
                // keeps a clear from interleaving with a dispatcher append or a copy or save
                // snapshot.
                SimulatorOutput.Clear();
            }
        }

        public void ClearAllOutput()
        {
            // Clearing the output of every device is left to the owner; with no owner, before
            // Initialize or after Uninitialize, nothing happens.
            _owner?.ClearAllOutput();
        }

        public bool PauseOutput
        {
            get { return _pauseOutput; }
            set
            {
                _pauseOutput = value;
                RaisePropertyChanged(() => PauseOutput);
            }
        }

        public ObservableCollection<StringViewModel> SimulatorOutput
        {
            get { return _simulatorOutput; }
            set
            {
                _simulatorOutput = value;
                RaisePropertyChanged(() => SimulatorOutput);
            }
        }

        /// <summary>
        /// The order matters. ConnectionEnabled is set first so subclasses push the flag to their
        /// channels. The collection is then replaced, dropping earlier lines, before the device
        /// starts. The handlers are attached after Device.Initialize. With a null device, only the
        /// owner is stored.
        /// </summary>
        public virtual void Initialize(IGenericDeviceViewModelOwner owner)
        {
            _owner = owner;

            if (Device != null)
            {
                ConnectionEnabled = true;
                SimulatorOutput = new ObservableCollection<StringViewModel>();

                Device.Initialize();

                Device.MessageEvent.MessageUpdate += Device_PipeMessageUpdate;
                Device.StatusEvent.StatusUpdate += Device_PipeOnPipeUpdate;
            }
        }



        /// <summary>
        /// Detaches the handlers before the device is uninitialized, and tells subclasses that the
        /// connection is disabled.
        /// </summary>
        public virtual void Uninitialize()
        {
            _owner = null;
            if (Device != null)
            {
                ConnectionEnabled = false;
                Device.MessageEvent.MessageUpdate -= Device_PipeMessageUpdate;
                Device.StatusEvent.StatusUpdate -= Device_PipeOnPipeUpdate;

                Device.Unititialize();
            }           
        }

        /// <summary>
        /// Allow subclasses to react to connection enabled changing
        /// </summary>
        protected virtual void UpdateConnectionEnabled(bool enabled) { }

        public bool ConnectionEnabled
        {
            get
            {
                return _connectionEnabled;
            }
            private set
            {
                // There is no equality check, so every assignment raises the change and calls
                // UpdateConnectionEnabled, even when the value is the same.
                _connectionEnabled = value;
                RaisePropertyChanged(() => ConnectionEnabled);
                UpdateConnectionEnabled(_connectionEnabled);
            }
        }

        internal void EnableConnection()
        {
            // The owner is called before the flag flips, so an exception from the owner leaves
            // ConnectionEnabled unchanged. Enabling an already enabled connection does nothing;
            // DisableConnection mirrors this.
            if (!ConnectionEnabled)
            {
                _owner.EnableConnection(DeviceID);
                ConnectionEnabled = true;
            }
        }

        internal void DisableConnection()
        {
            if (ConnectionEnabled)
            {
                _owner.DisableConnection(DeviceID);
                ConnectionEnabled = false;
            }
        }

        private object _lockObject = new object();

        private void AppendMessages(string message)
        {
            // Messages can arrive on any thread, so the add is posted to the UI dispatcher.
            // Without a running application, the message is dropped.
            if(Application.Current == null){return;}
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Pause is checked when the posted action runs, so a message queued just before
                // pausing is also thrown away.
                if (PauseOutput)
                {
                    return;
                }

                lock (_lockObject)
                {
                    SimulatorOutput.Add(new StringViewModel(message));
                    // Keeps the newest 1000 lines: adding the 1001st line removes index 0, the
                    // oldest.
                    while (SimulatorOutput.Count > 1000)
                    {
                        SimulatorOutput.RemoveAt(0);
                    }

                }
            }));
            
 
        }

        private void Device_PipeMessageUpdate(object sender, string message)
        {
            AppendMessages(message);
        }

        private void UpdateStatus()
        {
            // Any other status leaves the previous text in place, but the change notification is
            // still raised.
            if(_clientStatus == StatusType.Disconnected)
            {
                _status = "Disconnected";
            }
            else if(_clientStatus == StatusType.ConnectedForRead)
            {
                _status = "Connected";
            }
            RaisePropertyChanged(() => Status);
        }

        private void Device_PipeOnPipeUpdate(object sender,StatusType? status,  MessageType message)
        {

            // A null status carries no status change and is ignored. Otherwise the value is stored
            // on the calling thread and the text is refreshed through the dispatcher, if one
            // exists.
            if(status != null)
            {
                _clientStatus = (StatusType)status;
                if (Application.Current != null && Application.Current.Dispatcher != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(UpdateStatus));
                }
            }
        }

        private void CopyToClipboard(string parameters)
        {
            List<string> itemsToCopy;
            // The lines are copied out under the lock, so the text is built without holding it.
            // For example, with three lines of which two are selected, a parameter other than "1"
            // copies those two, each followed by a newline.
            lock (_lockObject)
            {
                itemsToCopy = parameters == "1"
                    ? SimulatorOutput.Select(item => item.ToString()).ToList()
                    : SimulatorOutput.Where(item => item.IsSelected).Select(item => item.ToString()).ToList();
            }

            if (!itemsToCopy.Any())
            {
                MessageBox.Show(parameters == "1" ? "No Items to copy" : "No items selected");
                return;
            }

            var sb = new System.Text.StringBuilder();
            itemsToCopy.ForEach(item => sb.Append(item + Environment.NewLine));

            Clipboard.SetDataObject(sb.ToString());
            
        }

        private void SaveLog(string parameters)
        {
            List<string> itemsToCopy;
            lock (_lockObject)
            {
                itemsToCopy = parameters == "1"
                    ? SimulatorOutput.Select(item => item.ToString()).ToList()
                    : SimulatorOutput.Where(item => item.IsSelected).Select(item => item.ToString()).ToList();
            }

            if (!itemsToCopy.Any())
            {
                MessageBox.Show(parameters == "1" ? "No Items to save" : "No items selected");
                return;
            }

            // The dialog starts in the user's Personal (Documents) folder, which is created here
            // if it is missing.
            string saveLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (!System.IO.Directory.Exists(saveLocation))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(saveLocation);
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Unable to create directory \"" + saveLocation + "\" - Access is restricted", "Save Simulation Log Error");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to create directory \"" + saveLocation + "\" - " + ex.Message, "Save Simulation Log Error");
                    return;
                }

                // Checks again after CreateDirectory, so a call that returns without creating the
                // folder still stops the save.
                if (!System.IO.Directory.Exists(saveLocation))
                {
                    MessageBox.Show("Unable to create directory \"" + saveLocation + "\"", "Save Simulation Log Error");
                    return;
                }
            }

            // The suggested file name combines the device serial number with the local time,
            // formatted as -yyyyMMdd-hhmmss.
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                CheckPathExists = true,
                CheckFileExists = false,
                FileName = "SimulationData-" + Device.SerialNumber + DateTime.Now.ToString("-yyyyMMdd-hhmmss") +".Log",
                DefaultExt = ".Log",
                Filter = "Simulation Data Log|*.log",
                InitialDirectory = saveLocation
            };

            // ShowDialog returns a nullable bool, so a dialog that is cancelled or closed (false
            // or null) ends the save without writing.
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            var sb = new System.Text.StringBuilder();
            itemsToCopy.ForEach(item => sb.Append(item + Environment.NewLine));

            try
            {
                using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(dlg.FileName))
                {
                    // The path constructor overwrites any existing file, and WriteLine adds one
                    // more newline after the last line's own.
                    outputFile.WriteLine(sb.ToString());
                }
            }
            catch (Exception exception)
            {
                // Write failures are recorded through the event log manager under code "$9998" and
                // are not shown to the user.
                EventLogManager.DefaultLogger.RecordError("$9998", "Error saving log file", exception);
            }

        }
    }
}
