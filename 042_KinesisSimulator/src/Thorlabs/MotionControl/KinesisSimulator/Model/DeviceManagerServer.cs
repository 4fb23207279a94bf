using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.KinesisSimulator.Model.Management;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// DeviceManagerServer recognizes the following messages sent from the client
    ///    LIST COUNT                        - Request for number of known devices. 
    ///    LIST ID                           - Request for list of known devices. 
    ///    DISCONNECTSERVER                  - Close device manager pipe client.
    ///    DEFINE:{id}                       - Request device definition for serial number.
    ///    START:{id}                        - Start device with serial number.
    ///    STOP:{id}                         - Stop device with serial number.
    /// </summary>
    /// <remarks>
    /// While a client is connected, the DeviceManagerServer sends notification
    /// of each device added to or removed from the device collection.
    /// </remarks>
    public class DeviceManagerServer : SuperPipeManager
    {
        public delegate void PipeMessageReceivedDelegate(object sender, string str);

        public event PipeMessageReceivedDelegate PipeMessageReceived;

        /// <summary>
        /// The source's collection events are pushed to the connected client as DEVICEADDED and
        /// DEVICEREMOVED messages.
        /// </summary>
        public ISimulatorCollection _simulatorSource;
        /// <summary>
        /// All replies and notifications go on pipe channel 1000.
        /// </summary>
        private int _pipeChannelID = 1000;

        // Known commands messages
        private readonly Dictionary<string, Action<DeviceManagerServer, string>> _commands
            = new Dictionary<string, Action<DeviceManagerServer, string>>
                  {
                      { "LIST COUNT", (c, s) => c.ListCount() },
                      { "LIST ID", (c, s) => c.ListID() },
                      { "DEFINE:", (c, s) => c.Define(s) },
                      { "START:", (c, s) => c.Start(s) },
                      { "STOP:", (c, s) => c.Stop(s) },
                      { "DISCONNECTSERVER", (c, s) => c.DisconnectServer() }
                  };

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceManagerServer(ISimulatorCollection simulatorSource)
        {
            _simulatorSource = simulatorSource;
            _simulatorSource.DeviceCollectionChanged += SimulatorSource_DeviceCollectionChanged;
        }

        /// <summary>
        /// Callback from pipe server disconnection - close client
        /// </summary>
        protected override void OnPipeServerDisconnected(object sender, EventArgs e)
        {
            // Close all simulations
            foreach (var id in _simulatorSource.GetSimulationIDCollection())
            {
                // When the pipe disconnects, every pipe simulation is stopped before the client
                // closes.
                _simulatorSource.StopSimulation(id);
            }
            CloseClient(true);
        }

        /// <summary>
        /// Raise DeviceAdded and DeviceRemoved notifications
        /// </summary>
        private void SimulatorSource_DeviceCollectionChanged(object sender, DeviceManager.DeviceCollectionChangedArgs e)
        {
            // Notifications are dropped while no client is connected; they are not queued.
            if (!IsClientRunning)
                return;

            if (e.ChangeType == DeviceManager.DeviceChangeType.DeviceAdded)
            {
                var def = _simulatorSource.GetDefinition(e.DeviceID);
                if (def != null)
                {
                    SendToClient(_pipeChannelID, "DEVICEADDED:" + e.DeviceID + ":" + def);
                }
            }

            if (e.ChangeType == DeviceManager.DeviceChangeType.DeviceRemoved)
            {
                SendToClient(_pipeChannelID, "DEVICEREMOVED:" + e.DeviceID);
            }
        }

        /// <summary>
        /// handle message from client
        /// </summary>
        protected override void ProcessReceivedMessage(string str)
        {
            if (PipeMessageReceived != null)
            {
                PipeMessageReceived(this, str);
            }

            // find the action for the message
            var action = _commands.Keys.FirstOrDefault(str.StartsWith);

            // if a matching action is found, run it using the rest of the command as an arg
            if (!String.IsNullOrEmpty(action))
            {
                // The first key that prefixes the message wins, and the rest of the message,
                // trimmed, is passed as the argument. For example "START: 83000001" gives
                // "83000001".
                _commands[action].Invoke(this, str.Remove(0, action.Length).Trim());
            }
        }

        private void DisconnectServer()
        {
            // Allow serial commands to finish processing
            CloseClient(false);
        }

        /// <summary>
        /// LIST COUNT response  -  string.Join("LIST COUNT:{0}", count);
        /// </summary>
        private void ListCount()
        {
            var count = _simulatorSource.GetSimulationIDCollection().Count;
            var response = String.Format("LIST COUNT:{0}", count);
            SendToClient(_pipeChannelID, response);
        }

        /// <summary>
        /// LIST ID response  -  string.Join("LIST ID:{0}", String.Join(",", hardwareList));
        /// </summary>
        private void ListID()
        {
            // Each ID is followed by a comma, so the list ends with a trailing comma and an empty
            // list gives "LIST ID:".
            string data = _simulatorSource.GetSimulationIDCollection().Aggregate("", (s, l) => s + l + ",");
            var response = String.Format("LIST ID:{0}", data);
            SendToClient(_pipeChannelID, response);
        }

        /// <summary>
        /// Define response - sting.Join("DEFINITION: {0}", define);
        /// </summary> 
        private void Define(string id)
        {
            // A non-numeric ID makes long.Parse throw; the same holds for Start and Stop.
            var definition = _simulatorSource.GetDefinition(long.Parse(id));
            if (definition != null)
            {
                SendToClient(_pipeChannelID, "DEFINITION:" + id + ":" + definition);
            }
            else
            {
                // An unknown ID gets a bare "DEFINITION:" reply.
                SendToClient(_pipeChannelID, "DEFINITION:");
            }
        }

        /// <summary>
        /// Start response - string.Join("STARTED:", id);
        /// </summary>
        private void Start(string id)
        {
            EventLogManager.DefaultLogger.RecordInfo(id, "Starting Device Simulation" + id);

            // No reply is sent when the start fails.
            if (_simulatorSource.StartSimulation(long.Parse(id)))
            {
                SendToClient(_pipeChannelID, "STARTED:" + id);
            }

        }

        /// <summary>
        /// Stop response - string.Join("STOPPED:", id);
        /// </summary>
        private void Stop(string id)
        {
            EventLogManager.DefaultLogger.RecordInfo(id, "Stopping Device Simulation" + id);
            if (_simulatorSource.StopSimulation(long.Parse(id)))
            {
                SendToClient(_pipeChannelID, "STOPPED:" + id);
            }
        }

        /// <summary>
        /// Attempt to cleanly close the server
        /// </summary>
        internal void CloseServers()
        {
            TcpIpListener.Instance.CloseServer();
            CloseServer();
        }
    }
}
