/*
 * Pairs one pipe client and one pipe server, both built with the same ID, and runs a worker thread
 * that hands received text to the subclass. The server calls ProcessMessage on this object once
 * registered as its callback. That method queues the text, and the worker passes each non-empty
 * item to ProcessReceivedMessage. StartServer starts the worker before registering and
 * initializing the server, and CloseServer undoes these steps in reverse. SendToClient opens the
 * client on demand, but only while the server is running. Dispose closes both ends and terminates
 * the static client and server instances.
 */
using System;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Management
{
    public abstract class SuperPipeManager : ITransportOwner, IDisposable
    {
        private readonly GenericModules.MessageQueue _receivedQueue = new GenericModules.MessageQueue();
        /// <summary>
        /// Static, so every manager shares one lock. It serializes opening the client and all
        /// sends.
        /// </summary>
        private static readonly object _lockObject = new object();
        private Thread _thread;
        /// <summary>
        /// Loop flag for the worker. EndMonitoringThread clears it and then cancels the pending
        /// wait so the loop can see the change.
        /// </summary>
        private bool _isRunning;
        private readonly SuperPipeClient _pipeClient;
        private readonly SuperPipeServer _pipeServer;
        private bool disposed;

        protected abstract void OnPipeServerDisconnected(object sender, EventArgs e);
        protected abstract void ProcessReceivedMessage(string bytes);

        /// <summary>
        /// Both pipe objects come from ConstructInstance with the constant ID. The client's
        /// disconnect event is routed to the subclass handler.
        /// </summary>
        protected SuperPipeManager()
        {
            _pipeClient = SuperPipeClient.ConstructInstance(ID);
            _pipeClient.PipeServerDisconnected += OnPipeServerDisconnected;
            _pipeServer = SuperPipeServer.ConstructInstance(ID);
        }

        /// <summary>
        /// Each of these four events forwards subscriptions straight to the client's or the
        /// server's event object. The manager keeps no handler list of its own.
        /// </summary>
        public event MessageEvent.MessageDelegate ClientPipeMessageUpdate
        {
            add { _pipeClient.MessageEvent.MessageUpdate += value; }
            remove { _pipeClient.MessageEvent.MessageUpdate -= value; }
        }

        public event MessageEvent.MessageDelegate ServerPipeMessageUpdate
        {
            add { _pipeServer.MessageEvent.MessageUpdate += value; }
            remove { _pipeServer.MessageEvent.MessageUpdate -= value; }
        }

        public event StatusEvent.StatusChangeDelegate ClientPipeStatusUpdate
        {
            add { _pipeClient.StatusEvent.StatusUpdate += value; }
            remove { _pipeClient.StatusEvent.StatusUpdate -= value; }
        }

        public event StatusEvent.StatusChangeDelegate ServerPipeStatusUpdate
        {
            add { _pipeServer.StatusEvent.StatusUpdate += value; }
            remove { _pipeServer.StatusEvent.StatusUpdate -= value; }
        }
        /// <summary>
        /// The client is closed before the server, and the static instances are terminated last.
        /// When called with disposing true, finalization is also suppressed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                CloseClient(false);
                CloseServer();
                SuperPipeClient.TerminateInstance();
                SuperPipeServer.TerminateInstance();
                disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }
        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        ~SuperPipeManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// The worker is started first, so it is already draining the queue before the server is
        /// registered and initialized.
        /// </summary>
        public void StartServer()
        {
            StartMonitoringThread();

            _pipeServer.RegisterCallback(ID, this);
            _pipeServer.Initialize();
        }

        /// <summary>
        /// The callback is removed first, so no new messages are queued during shutdown. The worker
        /// is ended last.
        /// </summary>
        public void CloseServer()
        {
            _pipeServer.RegisterCallback(ID, null);
            CloseClient(false);
            _pipeServer.Terminate();

            EndMonitoringThread();
        }

        public void StartClient()
        {
            lock (_lockObject)
            {
                if (!IsClientRunning)
                    _pipeClient.OpenPipe();
            }
        }

        /// <summary>
        /// With forceClose true the pipe is closed even when the client does not report itself
        /// running.
        /// </summary>
        public void CloseClient(bool forceClose)
        {
            if (IsClientRunning || forceClose)
                _pipeClient.ClosePipe();
        }

        /// <summary>
        /// Send a text messages via created pipe
        /// </summary>
        /// <param name="str">String message can be json or something else</param>
        public bool SendToClient(int id, string str)
        {
            // Returns false without opening the client when the server is down. StartClient takes
            // the same lock again, which the language allows on the same thread.
            lock (_lockObject)
            {

                if (!IsServerRunning)
                {
                    return false;
                }

                if (!IsClientRunning)
                {
                    StartClient();
                }
                return _pipeClient.SendToPipe(id, str);
            }
        }

        /// <summary>
        /// Send a byte[] messages via created pipe
        /// </summary>
        public bool SendToClient(int id, byte[] bytes)
        {
            lock (_lockObject)
            {
                if (!IsServerRunning)
                {
                    return false;
                }

                if (!IsClientRunning)
                {
                    StartClient();
                }

                return _pipeClient.SendToPipe(id, bytes);
            }
        }

        public bool IsServerRunning
        {
            get { return _pipeServer.IsRunning; }
        }

        public bool IsClientRunning
        {
            get { return _pipeClient.IsRunning; }
        }

        /// <summary>
        /// One constant is used for constructing the client and the server and for registering the
        /// callback.
        /// </summary>
        public int ID
        {
            get { return 1000; }
        }

        /// <summary>
        /// Process a message received on pipe
        /// </summary>
        /// <param name="sender">The reference to object the pipe is connected too</param>
        /// <param name="str">String message can be json or something else</param>
        public void ProcessMessage(object sender, string str)
        {
            // Any exception from the queue is swallowed, so the message is dropped.
            try
            {
                _receivedQueue.AddItem(str);
            }
            catch (Exception)
            {
                //not much else to do here
            }
        }

        private void StartMonitoringThread()
        {
            // A second call is ignored while a worker exists.
            if (_thread != null)
            {
                return;
            }

            _isRunning = true;
            _thread = new Thread(ThreadStartProc) { Name = "Pipe Manager Thread" };
            _thread.Start();
        }

        private void EndMonitoringThread()
        {
            if (_thread == null)
            {
                return;
            }

            // The order matters: clear the flag, wake the blocked wait with CancelPending, then
            // Join and drop the reference so StartMonitoringThread can create a new worker.
            _isRunning = false;
            _receivedQueue.CancelPending();
            _thread.Join();
            _thread = null;
        }

        private void ThreadStartProc()
        {
            // The queue is cleared when the worker starts, so anything queued before that point is
            // discarded.
            _receivedQueue.Clear();

            while (_isRunning)
            {
                try
                {
                    // Null or empty results are skipped. Exceptions from the subclass are
                    // swallowed so the loop keeps running until the flag is cleared.
                    var nextToProcess = _receivedQueue.WaitForNextItem(-1, true);
                    if (!string.IsNullOrEmpty(nextToProcess))
                    {
                        ProcessReceivedMessage(nextToProcess);
                    }
                }
                catch (Exception)
                {
                    //not much else to do here
                }
            }
        }
    }
}
