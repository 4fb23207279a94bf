/*
 * Pairs an inbound pipe server named with a _DeviceToSim suffix and an outbound pipe client named
 * with a _SimToDevice suffix, both built from one base name. The server's receive event only
 * enqueues text. A separate monitoring thread drains the queue and hands each non-empty item to
 * the subclass's ProcessReceivedMessage. Sending returns false until StartServer has run, and the
 * client pipe is opened lazily on the first send. CloseServer tears down in reverse: it unhooks
 * the handler, closes the client, stops the server, then stops the monitoring thread.
 */
using System;
using System.Threading;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public abstract class PipeManager : IDisposable
    {
        private readonly MessageQueue _receivedQueue = new MessageQueue();
        private Thread _thread;
        /// <summary>
        /// Static, so one lock is shared by every PipeManager instance and serialises client
        /// opening and sending across all of them.
        /// </summary>
        private static readonly object _lockObject = new object();
        private bool _isRunning;
        private readonly PipeClient _pipeClient;
        private readonly PipeServer _pipeServer;
        private readonly string _clientPipeName;

        protected PipeManager(string pipeName, int pipeID)
        {
            _clientPipeName = string.Concat(pipeName, "_SimToDevice");
            string serverPipeName = string.Concat(pipeName, "_DeviceToSim");

            _pipeClient = new PipeClient(pipeID);
            _pipeServer = new PipeServer(serverPipeName, pipeID);
        }

        public void StartServer()
        {
            // The consumer thread is started before the handler is attached, so a reader is
            // already running when the first message is queued.
            StartMonitoringThread();
            _pipeServer.PipeMessageReceived += _pipeServer_PipeMessageReceived;
            _pipeServer.Initialize();
        }

        public void CloseServer()
        {
            _pipeServer.PipeMessageReceived -= _pipeServer_PipeMessageReceived;
            CloseClient();
            _pipeServer.Terminate();
            EndMonitoringThread();
        }

        public void StartClient()
        {
            lock (_lockObject)
            {
                // Skipped if the client is already open; the lock keeps two callers from opening
                // the pipe at the same time.
                if (IsClientRunning == false)
                {
                    _pipeClient.OpenPipe(_clientPipeName);
                }
            }
        }

        public void CloseClient()
        {
            _pipeClient.ClosePipe();
        }

        public bool SendToClient(string str)
        {
            lock (_lockObject)
            {
                if (IsServerRunning == false) { return false; }

                // StartClient takes the same lock again; C# monitor locks are reentrant, so this
                // nested call does not block.
                if (IsClientRunning == false) { StartClient(); }

                return _pipeClient.SendToPipe(str);
            }
        }

        public bool SendToClient(byte[] bytes)
        {
            lock (_lockObject)
            {
                if (IsServerRunning == false) { return false; }

                if (IsClientRunning == false) { StartClient(); }

                return _pipeClient.SendToPipe(bytes);
            }
        }

        public bool IsServerRunning { get { return _pipeServer.IsRunning; } }
        public bool IsClientRunning { get { return _pipeClient.IsRunning; } }

        public event PipeBase.PipeMessageDelegate ClientPipeMessageUpdate
        {
            add { _pipeClient.PipeMessageUpdate += value; }
            remove { _pipeClient.PipeMessageUpdate -= value; }
        }

        public event PipeBase.PipeMessageDelegate ServerPipeMessageUpdate
        {
            add { _pipeServer.PipeMessageUpdate += value; }
            remove { _pipeServer.PipeMessageUpdate -= value; }
        }

        public event PipeBase.PipeStatusChangeDelegate ClientPipeStatusUpdate
        {
            add { _pipeClient.PipeStatusUpdate += value; }
            remove { _pipeClient.PipeStatusUpdate -= value; }
        }

        public event PipeBase.PipeStatusChangeDelegate ServerPipeStatusUpdate
        {
            add { _pipeServer.PipeStatusUpdate += value; }
            remove { _pipeServer.PipeStatusUpdate -= value; }
        }

        private void _pipeServer_PipeMessageReceived(object sender, string str)
        {
            try
            {
                // Runs inside the server's read callback and only enqueues, so processing happens
                // on the monitoring thread; any queue failure is swallowed.
                _receivedQueue.AddItem(str);
            }
            catch (Exception) { }
        }

        private void StartMonitoringThread()
        {
            if (_thread != null) { return; } //already started

            _isRunning = true;
            _thread = new Thread(ThreadStartProc);
            _thread.Start();
        }

        private void EndMonitoringThread()
        {
            if (_thread == null) { return; }//not started

            _isRunning = false;
            // Called after clearing _isRunning, so the loop condition is already false when the
            // pending wait ends and Join can complete.
            _receivedQueue.CancelPending();
            _thread.Join();
            _thread = null;
        }

        private void ThreadStartProc()
        {
            _receivedQueue.Clear();

            while (_isRunning)
            {
                try
                {
                    // Wait for active message
                    string item = _receivedQueue.WaitForNextItem(-1, true);

                    // Null and empty items are dropped rather than passed to the subclass.
                    if (string.IsNullOrEmpty(item) == false)
                    {
                        ProcessReceivedMessage(item);
                    }
                }
                catch (Exception) { }
            }
        }

        protected abstract void ProcessReceivedMessage(string bytes);

        #region IDisposable

        private bool disposed;

        /// <summary>
        /// Closes the client and server, which also stops both threads, then disposes both pipes.
        /// The disposed flag turns repeated calls into no-ops, and the finalizer runs the same
        /// teardown with disposing false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                CloseClient();
                CloseServer();
                _pipeClient.Dispose();
                _pipeServer.Dispose();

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

        ~PipeManager()
        {
            Dispose(false);
        }

        #endregion
    }
}
