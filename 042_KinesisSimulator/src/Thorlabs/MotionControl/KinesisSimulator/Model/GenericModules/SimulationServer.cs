/*
 * Runs the server side of one simulated device's link, over a named pipe or TCP/IP as chosen at
 * construction. Incoming text passed to ProcessMessage is only queued. A monitoring thread started
 * by StartServer takes items off the queue, reports them through MessageEvent and hands them to
 * the subclass's ProcessReceivedMessage. Replies go out through SendToClient, and CloseServer
 * closes the transport, then stops and joins the thread.
 */
using System;
using System.Globalization;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public abstract class SimulationServer : ITransportOwner
    {
        /// <summary>
        /// Static, so sends from every server instance in the process share one lock and never
        /// overlap.
        /// </summary>
        private static readonly object _lockObject = new object();
        private readonly int _id;
        private readonly MessageQueue _receivedQueue = new MessageQueue();
        private readonly ITransport _transport;
        private readonly Logger _logger;
        private bool _disposed;
        private Thread _thread;
        /// <summary>
        /// Moves from Initializing to Running when the thread starts and to Stopped when it is
        /// ended.
        /// </summary>
        private RunningStates _isRunning;
        private readonly object _stateLock = new object();
        protected readonly CommsModeType _commsMode;

        public enum CommsModeType
        {
            PipeServer,
            Ethernet,
        }

        public StatusEvent StatusEvent;
        public MessageEvent MessageEvent;

        protected SimulationServer(int id, TransportInfo transportInfo)
        {
            _id = id;

            switch (transportInfo.CommsMode)
            {
                case CommsModeType.PipeServer:
                    _transport = new SuperPipeTransport(_id);
                    break;
                case CommsModeType.Ethernet:
                    _transport = new TcpIpTransport(_id, transportInfo.EndPoint);
                    break;
            }
            StatusEvent = new StatusEvent();
            MessageEvent = new MessageEvent();

            _commsMode = transportInfo.CommsMode;
            _logger = new Logger(_id, false);
        }

        protected void Dispose(bool disposeOfManaged)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (disposeOfManaged)
                {
                    CloseServer();
                }
            }
        }

        public void Dispose()
        {
            if (_disposed) return;

            Dispose(true);
            GC.SuppressFinalize(this);
            _disposed = true;
        }

        /// <summary>
        /// Comms are opened before the thread starts, and the connected status is sent only after
        /// both succeed. Any exception is logged and reported as false rather than thrown.
        /// </summary>
        public bool StartServer()
        {
            try
            {
                _logger.LogStatusUpdate(EventCatagory.Simulator, "Starting Simulation Server");

                _transport.InitiateComms(this);

                StartMonitoringThread();

                StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForRead, MessageType.Status);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(EventCatagory.Error, "Could not start simulation server", ex);
                return false;
            }
        }

        /// <summary>
        /// The transport is closed before the thread is stopped, and the disconnected status is
        /// sent after the thread has been joined.
        /// </summary>
        public void CloseServer()
        {
            _logger.LogStatusUpdate(EventCatagory.Simulator, "Closing Simulation Server");

            _transport.CloseComms();

            EndMonitoringThread();

            StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Status);
        }

        public int ID => _id;

        /// <summary>
        /// Returns false without sending when not connected. Otherwise the TX line is shown and the
        /// bytes written under the shared lock, so the lines and the sends stay in the same order.
        /// </summary>
        public bool SendToClient(byte[] bytes)
        {
            lock (_lockObject)
            {
                if (!IsConnected)
                    return false;

                MessageEvent.BroadcastMessageUpdate(DateTime.Now.ToString(CultureInfo.CurrentCulture) + "   TX:   " + APTMessage.BytesToString(bytes));
                return _transport.SendMessage(bytes);
            }
        }

        public bool IsConnected => _transport.IsConnected;

        public bool IsRunning => _isRunning == RunningStates.Running;

        public bool IsStarting => _isRunning == RunningStates.Initializing;


        /// <summary>
        /// Only enqueues, so the caller returns at once while the work happens on the monitoring
        /// thread. Exceptions from enqueueing are dropped.
        /// </summary>
        public void ProcessMessage(object sender, string str)
        {
            try
            {
                _receivedQueue.AddItem(str);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing if a thread already exists. The state is set to Initializing before Start,
        /// so IsStarting is true until the thread runs.
        /// </summary>
        private void StartMonitoringThread()
        {
            if (_thread != null) return;

            _isRunning = RunningStates.Initializing;
            _thread = new Thread(ThreadStartProc)
            {
                Name = "MonitoringThread: " + ID.ToString()
            };
            _thread.Start();
        }

        /// <summary>
        /// CancelPending wakes the thread from its wait, so it sees Stopped and exits without
        /// waiting out the one-second timeout; Join then blocks until it has exited.
        /// </summary>
        private void EndMonitoringThread()
        {
            if (_thread == null) return;

            lock (_stateLock)
            {
                _isRunning = RunningStates.Stopped;
            }
            _receivedQueue.CancelPending();
            _thread.Join();
            _thread = null;
        }

        /// <summary>
        /// Items queued before this point are dropped. The state moves to Running only from
        /// Initializing, so a stop issued before the thread got here is not undone.
        /// </summary>
        private void ThreadStartProc()
        {
            _receivedQueue.Clear();
            lock (_stateLock)
            {
                if (_isRunning == RunningStates.Initializing)
                    _isRunning = RunningStates.Running;
            }

            while (_isRunning != RunningStates.Stopped)
            {
                try
                {
                    // The one-second timeout makes the loop recheck the state at least once a
                    // second even when nothing arrives.
                    string str = _receivedQueue.WaitForNextItem(1000, true);
                    if (!string.IsNullOrEmpty(str))
                    {
                        string strToDisplay = string.Empty;
                        switch (_commsMode)
                        {
                            case CommsModeType.PipeServer:
                                strToDisplay = str;
                                break;
                            case CommsModeType.Ethernet:
                                // Over Ethernet the text holds raw bytes packed as Latin-1, one
                                // byte per character, so it is turned back into bytes to be shown
                                // in hex.
                                strToDisplay = APTMessage.BytesToString(System.Text.Encoding.GetEncoding(28591).GetBytes(str));
                                break;
                        }

                        MessageEvent.BroadcastMessageUpdate(DateTime.Now.ToString(CultureInfo.CurrentCulture) + "   RX:   " + strToDisplay);
                        // The subclass gets the text as received, not the display form built
                        // above.
                        ProcessReceivedMessage(str);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        protected abstract void ProcessReceivedMessage(string bytes);

        public CommsModeType CommsMode => _commsMode;
    }
}
