/*
 * Single-instance writer for the outbound pipe. ConstructInstance creates it, OpenPipe connects to
 * a local pipe server within one second, and SendToPipe writes id-framed UTF-16 text; ClosePipe or
 * TerminateInstance release it. While connected, a one-shot timer writes "PING" after five seconds
 * and again one second after each successful write, and a failed ping raises
 * PipeServerDisconnected. One static lock guards the pipe stream and the timer across callers and
 * the timer callback.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class SuperPipeClient : PipeBase, IPipeClientMethods
    {
        #region Singleton Management

        private NamedPipeClientStream _pipeClient;
        private bool disposed = false;
        private static SuperPipeClient _instance = null;
        /// <summary>
        /// Shared by OpenPipe, ClosePipe, SendToPipe, KillPinger and the timer callback, so a ping
        /// never writes while the pipe is being replaced or closed.
        /// </summary>
        private static readonly object _lockObject = new object();
        private Timer _ping = null;

        /// <summary>
        /// Closes any open pipe, which also stops the pinger, before marking the object disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (_pipeClient != null) ClosePipe();
                disposed = true;
                if (disposing) GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Raised from the timer callback, after the lock is released, when a ping write throws.
        /// </summary>
        public event EventHandler PipeServerDisconnected;

        /// <summary>
        /// Throws until ConstructInstance has run, and again after TerminateInstance.
        /// </summary>
        public static IPipeClientMethods Instance
        {
            get
            {
                if (_instance == null)
                    throw new Exception("SuperPipeClient not yet created");            
                return _instance;
            }
        }

        /// <summary>
        /// Only one instance may exist; a second call throws until TerminateInstance clears it.
        /// </summary>
        public static SuperPipeClient ConstructInstance(int id)
        {
            if (_instance != null)
                throw new Exception("Cannot create multiple instances of SuperPipeClient");

            _instance = new SuperPipeClient(id);
            return _instance;
        }

        public static void TerminateInstance()
        {
            if (_instance == null) return;
            _instance.Dispose();
            _instance = null;
        }

        private SuperPipeClient(int pipeId) : base(pipeId)
        {
        }
        #endregion


        #region Interface
        /// <summary>
        /// True only while a pipe object exists and reports a connection.
        /// </summary>
        public override bool IsRunning => _pipeClient != null && _pipeClient.IsConnected;
        protected const string _superPipeName = "Thorlabs.MotionControl.SimulatorToKinesis";

        /// <summary>
        /// Returns false when a pipe object already exists, the connect times out or an unexpected
        /// error occurs; after a timeout the pipe object is released, so a later OpenPipe can try
        /// again.
        /// </summary>
        public bool OpenPipe()
        {
            lock (_lockObject)
            {
                // A pipe object left from an earlier OpenPipe makes this return false, so
                // ClosePipe must run first.
                if (_pipeClient != null) return false;

                try
                {
                    //So we don't have more than one pinger going at once
                    if (_ping != null)
                    {
                        _ping.Dispose();
                        _ping = null;
                    }

                    _pipeName = _superPipeName;
                    LogStatusUpdate(EventCatagory.Information, "Connecting to pipe", null, true);
                    BroadcastStatusUpdate(PipeStatus.Disconnected);
                    // Write-only client on the local machine (".") for the simulator-to-Kinesis
                    // pipe name.
                    _pipeClient = new NamedPipeClientStream(".", _superPipeName, PipeDirection.Out);
                    //Try 1 second to connect
                    _pipeClient.Connect(1000);
                    if (_pipeClient.IsConnected)
                    {
                        LogStatusUpdate(EventCatagory.Information, "Pipe connected");
                        BroadcastStatusUpdate(PipeStatus.ConnectedForWrite);
                        StartPinger(5000);
                    }
                    else
                    {
                        LogStatusUpdate(EventCatagory.Error, "Pipe connection failed");
                        BroadcastStatusUpdate(PipeStatus.Disconnected);
                    }
                }
                catch (TimeoutException te)
                {
                    LogError(EventCatagory.Error, "Pipe connection failed", te);
                    BroadcastStatusUpdate(PipeStatus.Disconnected);
                    _pipeClient.Dispose();
                    _pipeClient = null;
                    return false;
                }
                catch (Exception ex)
                {
                    LogError(EventCatagory.Error, "Pipe connection failed", ex);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Writes the 8-byte UTF-16 "PING" and reschedules itself one second later. If the write
        /// throws, nothing reschedules the timer, so pinging stops, and reconnectRequired is set
        /// false. That is the only case in which PipeServerDisconnected is raised, after the lock
        /// is released.
        /// </summary>
        private void Callback(object state)
        { 
            bool reconnectRequired = true;
            lock (_lockObject)
            {
                try
                {
                    var str = "PING";
                    byte[] wrappedBuffer = Encoding.Unicode.GetBytes(str);
                    _pipeClient.Write(wrappedBuffer, 0, wrappedBuffer.Length);

                    StartPinger(1000);
                }
                catch (Exception ex)
                {
                    reconnectRequired = false;
                    LogError(EventCatagory.Warning, "No Response From Ping", ex);
                }
            }

            if (!reconnectRequired) PipeServerDisconnected?.Invoke(this, null);
        }

        /// <summary>
        /// Takes the lock again when called from ClosePipe; the lock is re-entrant on the same
        /// thread.
        /// </summary>
        private void KillPinger()
        {
           lock (_lockObject)
           {
                if (_ping != null)
                {
                    _ping.Dispose();
                    _ping = null;
                }
            }
        }

        /// <summary>
        /// Callers hold the lock. The period is Timeout.Infinite, so the timer fires once per
        /// schedule, and an existing timer gets its new due time through Change.
        /// </summary>
        private void StartPinger(int pingTime)
        {
            if (_ping == null) _ping = new Timer(Callback, null, pingTime, Timeout.Infinite);
            else _ping.Change(pingTime, Timeout.Infinite);
        }

        /// <summary>
        /// Returns false when there is no pipe. Otherwise it stops the pinger first so no ping
        /// writes during the close, then disposes the stream and clears the field, which lets
        /// OpenPipe connect again. On an exception the field is still cleared and false is
        /// returned.
        /// </summary>
        public bool ClosePipe()
        {
            lock (_lockObject)
            {
                if (_pipeClient == null) return false;
                try
                {
                    KillPinger();

                    if (_pipeClient.IsConnected)
                    {
                        _pipeClient.Close();
                    }

                    LogStatusUpdate(EventCatagory.Information, "Pipe connection closed");
                    BroadcastStatusUpdate(PipeStatus.Disconnected);
                    _pipeClient.Dispose();
                    _pipeClient = null;
                }
                catch (Exception ex)
                {

                    LogError(EventCatagory.Error, "Pipe connection closed", ex);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    _pipeClient = null;
                    return false;
                }
                return true;
            }
        }

        public bool SendToPipe(int id, byte[] byteArray)
        {
            // Sends the hex text form, so id 3 with {0x01, 0x02} writes "[3]DATA(01,02)".
            return SendToPipe(id, BytesToString(byteArray));
        }

        /// <summary>
        /// Frames the text with the device id, for example id 3 and "MOVE" become "[3]MOVE",
        /// encoded as UTF-16. A write error is logged and returns false.
        /// </summary>
        public bool SendToPipe(int id, string text)
        {
            lock (_lockObject)
            {
                if (_pipeClient == null) return false;
                try
                {
                    // A stream that lost its connection returns false with an Error status but
                    // stays in place, so OpenPipe keeps returning false until ClosePipe runs.
                    if (!_pipeClient.IsConnected)
                    {
                        LogStatusUpdate(EventCatagory.Information, id, "Pipe not available");
                        BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                        return false;
                    }

                    var str = string.Format("[{0}]{1}", id, text);
                    byte[] wrappedBuffer = Encoding.Unicode.GetBytes(str);
                    _pipeClient.Write(wrappedBuffer, 0, wrappedBuffer.Length);
                    // Listeners and the comms log receive the text without the "[id]" frame.
                    BroadcastMessageUpdate(text);
                    LogCommsUpdate(ExtendedLoggingCatagory.PipeWrite, id, text);
                }
                catch (Exception ex)
                {
                    LogError(EventCatagory.Error, "Error Writing Message", ex);
                    BroadcastStatusUpdate(PipeStatus.ConnectedForWrite, PipeMessage.Error);
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
