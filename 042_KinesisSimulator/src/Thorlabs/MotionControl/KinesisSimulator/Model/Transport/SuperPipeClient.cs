/*
 * Keeps one outbound named pipe to a local server and writes text messages to it, each tagged with
 * a channel ID. ConstructInstance creates the single instance and Instance returns it; Instance
 * throws until ConstructInstance has run, and TerminateInstance disposes the instance and clears
 * the slot so a new one can be made. OpenPipe connects and starts a one-shot timer whose Callback
 * writes a ping and rearms itself; a failed ping raises PipeServerDisconnected. OpenPipe,
 * ClosePipe, SendToPipe and the ping all write or change the stream under one static lock, so
 * pings and messages never interleave on the pipe.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class SuperPipeClient : PipeBase, IPipeClientMethods
    {
        #region Fields
        /// <summary>
        /// The pipe client.
        /// </summary>
        private NamedPipeClientStream _pipeClient;

        /// <summary>
        /// The pipe name.
        /// </summary>
        protected const string _superPipeName = "Thorlabs.MotionControl.SimulatorToKinesis";

        /// <summary>
        /// The lock used to thread control access to this object.
        /// </summary>
        private static readonly Object _lockObject = new Object();

        /// <summary>
        /// Set on the first Dispose call, so later calls do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The object returned by Instance; it is null before ConstructInstance and after
        /// TerminateInstance.
        /// </summary>
        private static SuperPipeClient _instance;

        /// <summary>
        /// Raised on the timer thread, after the lock is released, when a ping write throws; the
        /// sender is this client and the event args are null.
        /// </summary>
        public event EventHandler PipeServerDisconnected;

        /// <summary>
        /// One-shot timer that StartPinger rearms after each ping, so the next ping is scheduled
        /// only after the previous write has finished: the first comes 5000 ms after connecting,
        /// then one every 1000 ms.
        /// </summary>
        private Timer _ping;

        private Logger _logger;

        /// <summary>
        /// Closes the pipe and stops the pinger if a stream exists; GC.SuppressFinalize runs only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (_pipeClient != null)
                {
                    ClosePipe();
                }

                disposed = true;

                if (disposing)
                    GC.SuppressFinalize(this);
            }
        }

        public static IPipeClientMethods Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new Exception("SuperPipeClient not yet created");
                }

                return _instance;
            }
        }

        /// <summary>
        /// Throws if an instance already exists, so only one exists until TerminateInstance clears
        /// the slot.
        /// </summary>
        public static SuperPipeClient ConstructInstance(int id)
        {
            if (_instance != null)
            {
                throw new Exception("Cannot create multiple instances of SuperPipeClient");
            }

            _instance = new SuperPipeClient(id);

            return _instance;
        }

        /// <summary>
        /// Dispose runs ClosePipe, which stops the ping timer and releases the stream before the
        /// slot is cleared.
        /// </summary>
        public static void TerminateInstance()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        private SuperPipeClient(int pipeId) : base(pipeId)
        {
            _logger = new Logger(pipeId);
        }
        #endregion

        public override bool IsRunning
        {
            get { return _pipeClient != null && _pipeClient.IsConnected; }
        }

        /// <summary>
        /// Returns false and does nothing when a stream object already exists, even one that has
        /// lost its connection, so ClosePipe must run before a reconnect.
        /// </summary>
        public bool OpenPipe()
        {
            lock (_lockObject)
            {
                if (_pipeClient != null)
                {
                    return false;
                }

                try
                {
                    // A timer left from earlier is disposed so that StartPinger below creates a
                    // fresh one for the new stream.
                    if (_ping != null)
                    {
                        _ping.Dispose();
                        _ping = null;
                    }

                    _pipeName = _superPipeName;

                    _logger.LogStatusUpdate(EventCatagory.Communications, "Connecting to pipe");

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                    // The stream is write-only, so this class never reads replies; a lost server
                    // shows up only when a write throws.
                    _pipeClient = new NamedPipeClientStream(
                        ".", 
                        SuperPipeClient._superPipeName, 
                        PipeDirection.Out);

                    // Connect waits 1000 ms. On a timeout the client object is released and
                    // OpenPipe returns false, so a later call can try again.
                    _pipeClient.Connect(1000);

                    // In the else branch the stream is kept and the method still returns true.
                    if (_pipeClient.IsConnected)
                    {
                        _logger.LogStatusUpdate(EventCatagory.Communications, "Pipe connected");

                        StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForWrite);

                        // The first ping fires after 5000 ms; Callback then rearms the timer at
                        // 1000 ms.
                        StartPinger(5000);
                    }
                    else
                    {
                        _logger.LogStatusUpdate(EventCatagory.Exceptions, "Pipe connection failed");

                        StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);
                    }
                }
                catch (TimeoutException te)
                {
                    _logger.LogError(EventCatagory.Exceptions, "Pipe connection failed", te);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                    _pipeClient.Dispose();
                    _pipeClient = null;

                    return false;
                }
                catch (Exception ex)
                {
                    // Unlike the timeout path, this path does not release _pipeClient; if the
                    // stream was already created, later OpenPipe calls return false until
                    // ClosePipe runs.
                    _logger.LogError(EventCatagory.Exceptions, "Pipe connection failed", ex);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Error);

                    return false;
                }

                // True is returned once Connect has returned without an exception.
                return true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires. It writes "PING" without an "[id]"
        /// prefix and rearms the timer for 1000 ms. When the write throws, the timer is not
        /// rearmed, so pinging stops, and the event is raised only after the lock has been
        /// released, so handlers run without holding it.
        /// </summary>
        private void Callback(object state)
        {
            bool bConnected = true;

            lock (_lockObject)
            {
                try
                {
                    const String str = "PING";
                    // Encoding.Unicode is UTF-16 little-endian with two bytes per character, so
                    // "PING" becomes 8 bytes, in the same encoding SendToPipe uses.
                    Byte[] byteArray = Encoding.Unicode.GetBytes(str);

                    _pipeClient.Write(byteArray, 0, byteArray.Length);

                    StartPinger(1000);
                }
                catch (Exception exc)
                {
                    bConnected = false;
                    _logger.LogError(EventCatagory.Errors, "No Response From Ping", exc);
                }
            }

            if (!bConnected)
            {
                PipeServerDisconnected?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Takes the lock again when ClosePipe calls it; Monitor locks are reentrant on the same
        /// thread, so this does not block.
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
        /// Takes no lock itself; its callers, OpenPipe and Callback, already hold _lockObject.
        /// Passing Timeout.Infinite as the period keeps the timer one-shot in both branches.
        /// </summary>
        private void StartPinger(int pingTime)
        {
            if (_ping == null)
            {
                _ping = new Timer(Callback, null, pingTime, Timeout.Infinite);
            }
            else
            {
                _ping.Change(pingTime, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Returns false when no stream exists. The pinger is stopped first so no ping is written
        /// to a stream that is being closed; if closing throws, the field is still cleared so
        /// OpenPipe can create a new stream.
        /// </summary>
        public bool ClosePipe()
        {
            lock (_lockObject)
            {
                if (_pipeClient == null)
                {
                    return false;
                }

                try
                {
                    KillPinger();

                    if (_pipeClient.IsConnected)
                    {
                        _pipeClient.Close();
                    }

                    _logger.LogStatusUpdate(EventCatagory.Communications, "Pipe connection closed");

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                    _pipeClient.Dispose();
                    _pipeClient = null;
                }
                catch (Exception e)
                {
                    _logger.LogError(EventCatagory.Exceptions, "Pipe connection closed", e);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Error);

                    _pipeClient = null;

                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Converts the bytes to text with APTMessage.BytesToString and sends the result through
        /// the string overload.
        /// </summary>
        public bool SendToPipe(int id, byte[] byteArray)
        {
            return SendToPipe(id, APTMessage.BytesToString(byteArray));
        }

        /// <summary>
        /// The TX line is broadcast before any check, so it appears even when the send then fails.
        /// The text goes out as UTF-16 with an "[id]" prefix: id 3 and text "AB" become "[3]AB", 5
        /// characters or 10 bytes, the prefix form that SuperPipeServer splits its input on.
        /// </summary>
        public bool SendToPipe(int id, String text)
        {
            lock (_lockObject)
            {
                MessageEvent.BroadcastMessageUpdate(
                    DateTime.Now.ToString() + "   TX:   " + text);

                // Returns false without any status update when OpenPipe has not produced a stream.
                if (_pipeClient == null)
                {
                    return false;
                }

                try
                {
                    if (_pipeClient.IsConnected == false)
                    {
                        _logger.LogStatusUpdate(EventCatagory.Communications, id, "Pipe not available");

                        StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Error);

                        return false;
                    }

                    // Add the id
                    String idStr = string.Format("[{0}]{1}", id, text);
                    Byte[] byteArray = Encoding.Unicode.GetBytes(idStr);

                    _pipeClient.Write(byteArray, 0, byteArray.Length);

                    // The plain text is broadcast a second time, only after a write that
                    // succeeded.
                    MessageEvent.BroadcastMessageUpdate(text);

                    _logger.LogCommsUpdate(ExtendedLoggingCatagory.RawPipeCommunication, id, text);
                }
                catch (Exception e)
                {
                    _logger.LogError(EventCatagory.Exceptions, "Error Writing Message", e);

                    // A failed write leaves the stream open and reports ConnectedForWrite with an
                    // Error type, so the next send tries the same stream again.
                    StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForWrite, MessageType.Error);
                    return false;
                }

                return true;
            }
        }
    }

}
