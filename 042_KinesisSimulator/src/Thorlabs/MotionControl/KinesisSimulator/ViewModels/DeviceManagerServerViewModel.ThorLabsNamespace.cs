namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    using Thorlabs.MotionControl.KinesisSimulator.Model;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.Tools.WPF;

    /// <summary>
    /// Turns the pipe traffic and status events raised by the device manager server into a bounded
    /// list of log lines the view can bind to.
    /// </summary>
    public class DeviceManagerServerViewModel : BaseViewModel, IPipeServerMessageSink
    {
        private readonly DeviceManagerServer _manager;

        private ObservableCollection<string> _simulatorOutput;

        public DeviceManagerServerViewModel(ISimulatorCollection simulatorSource)
        {
            _manager = new DeviceManagerServer(simulatorSource);
        }

        /// <summary>
        /// Must run before any event arrives, because AppendMessages adds to SimulatorOutput and
        /// would throw on a null collection.
        /// </summary>
        public void Initialize()
        {
            SimulatorOutput = new ObservableCollection<string>();
            _manager.ServerPipeStatusUpdate += PipeServerOnPipeUpdate;
            _manager.ClientPipeStatusUpdate += PipeClientOnPipeUpdate;
            _manager.ServerPipeMessageUpdate += PipeServerOnPipeMessageReceived;
            _manager.ClientPipeMessageUpdate += PipeClientOnPipeMessageReceived;
        }

        /// <summary>
        /// Detaches the same four handlers Initialize attached, so the server no longer holds this
        /// view model; calling it twice does no harm.
        /// </summary>
        public void ShutDown()
        {
            _manager.ServerPipeStatusUpdate -= PipeServerOnPipeUpdate;
            _manager.ClientPipeStatusUpdate -= PipeClientOnPipeUpdate;
            _manager.ServerPipeMessageUpdate -= PipeServerOnPipeMessageReceived;
            _manager.ClientPipeMessageUpdate -= PipeClientOnPipeMessageReceived;
        }

        /// <summary>
        /// Gets or sets the simulator output.
        /// </summary>
        /// <value>
        /// The simulator output.
        /// </value>
        public ObservableCollection<string> SimulatorOutput
        {
            get
            {
                return _simulatorOutput;
            }
            set
            {
                _simulatorOutput = value;
                RaisePropertyChanged(() => SimulatorOutput);
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public DeviceManagerServer Model
        {
            get { return _manager; }
        }

        /// <summary>
        /// Appends the messages.
        /// </summary>
        /// <param name="message">The message.</param>
        private void AppendMessages(string message)
        {
            // With no running application there is no dispatcher to marshal to, so the message is
            // dropped rather than written from a background thread.
            if(Application.Current == null)
                return;

            // Pipe events can arrive on worker threads, and an ObservableCollection bound to the
            // view may only be changed on the UI thread, so the update is queued there.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SimulatorOutput.Add(message);
                // Keeps the log at most 1000 lines by dropping the oldest first; after a 1001st
                // message arrives, line 0 is removed.
                while (SimulatorOutput.Count > 1000)
                {
                    SimulatorOutput.RemoveAt(0);
                }
            }));
        }

        /// <summary>
        /// Pipes the on pipe message received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="str">The string.</param>
        public void PipeServerOnPipeMessageReceived(object sender, string str)
        {
            // Server-side received messages are logged with an "Rx: " prefix and client-side ones
            // with "Tx: ", so the two directions stay apart in one list.
            AppendMessages("Rx: " + str);
        }

        /// <summary>
        /// Pipes the on pipe message received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="str">The string.</param>
        public void PipeClientOnPipeMessageReceived(object sender, string str)
        {
            AppendMessages("Tx: " + str);
        }

        /// <summary>
        /// Pipe update handler.
        /// </summary>
        /// <param name="sender">The sender op update.</param>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        public void PipeClientOnPipeUpdate(object sender, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.StatusType? status, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.MessageType message)
        {
            // A null status still writes a line, ending in an empty status text.
            AppendMessages("Client Status: " + (status.HasValue ? status.Value.ToString() : ""));
        }

        /// <summary>
        /// Pipe update handler.
        /// </summary>
        /// <param name="sender">The sender op update.</param>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        public void PipeServerOnPipeUpdate(object sender, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.StatusType? status, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.MessageType message)
        {
            AppendMessages("Server Status: "+(status.HasValue ? status.Value.ToString() : ""));
        }

        public void StartServer()
        {
            _manager.StartServer();
        }

        public void EndServer()
        {
            _manager.CloseServer();
        }
    }
}
