/*
 * A background thread repeatedly creates a single-instance, inbound, byte-mode named pipe and
 * waits for one client. It reads until that client is gone, then starts over for the next one.
 * Each read is UTF-16 decoded, broadcast as a message update and raised through
 * PipeMessageReceived. Two AutoResetEvents drive the blocking waits: _completeAction marks a
 * finished asynchronous connect or read, and _cancelAction, set by Terminate, aborts the wait. A
 * cancelled connect or any exception also ends the thread.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class PipeServer : PipeBase
    {
        /// <summary>
        /// Static, so Initialize and Terminate are serialised across all PipeServer instances, not
        /// just this one.
        /// </summary>
        private static readonly object _lockObject = new object();
        private readonly AutoResetEvent _cancelAction = new AutoResetEvent(false);
        private readonly AutoResetEvent _completeAction = new AutoResetEvent(false);
        private Thread _thread;
        private bool _isRunning;
        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Kept for a whole connection, so a UTF-16 character whose two bytes straddle two reads is
        /// completed on the next read; it is reset for each new connection.
        /// </summary>
        private readonly Decoder _decoder = Encoding.Unicode.GetDecoder();

        public delegate void PipeMessageReceivedDelegate(object sender, string bytes);
        public event PipeMessageReceivedDelegate PipeMessageReceived;

        public PipeServer(string name, int pipeID) : base(pipeID)
        {
            _pipeName = name;
        }

        public override bool IsRunning
        {
            get { return _isRunning; }
        }

        public void Initialize()
        {
            lock (_lockObject)
            {
                if (_thread != null) { return; } //already started

                // Start thread
                _isRunning = true;
                _thread = new Thread(ThreadStartProc);
                _thread.Start();
            }
        }

        public void Terminate()
        {
            lock (_lockObject)
            {
                if (_thread == null) { return; } //not started

                _isRunning = false;
                // Releases whichever WaitAny the thread is blocked in; Join then waits until the
                // thread sees _isRunning false and leaves its loop.
                _cancelAction.Set();
                _thread.Join();
                _thread = null;
            }
        }

        private void ThreadStartProc()
        {
            while (_isRunning)
            {
                try
                {
                    // Create new pipe
                    LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Starting Pipe Server", null, true);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    // Clears a cancel left from the previous connection. _isRunning is checked
                    // again just after, so a Terminate that came before this reset still stops the
                    // loop.
                    _cancelAction.Reset();
                    if (!_isRunning) { break; }
                    _decoder.Reset();

                    // At most one server instance, read-only; asynchronous so the Begin calls
                    // below can be waited on together with _cancelAction.
                    _pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                    if (WaitForConnection() == false) //Wait for client to connect
                    {
                        // Dispose
                        _pipeServer.Dispose();
                        _pipeServer = null;

                        // Exit
                        _isRunning = false;
                        break;
                    }

                    // Reads are issued one at a time; the loop ends once the client is gone or
                    // WaitForInput reports a cancel.
                    do
                    {
                    } while (_pipeServer.IsConnected && WaitForInput()); // Read until server closes

                    // Still connected here means the loop was left through WaitForInput returning
                    // false, as on a cancel, so the server closes its end itself.
                    if (_pipeServer.IsConnected)
                    {
                        _pipeServer.Close();
                        LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connecting Pipe Server", "Disconnected by client", true);
                        BroadcastStatusUpdate(PipeStatus.Disconnected, PipeBase.PipeMessage.Status);
                    }

                    // Dispose
                    _pipeServer.Dispose();
                }
                catch (Exception ex)
                {
                    // Any failure in a cycle ends the thread instead of retrying, because
                    // _isRunning is cleared below.
                    LogError(Tools.Logging.EventCatagory.Connection, "Connecting to pipe", ex);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);

                    // Recover
                    _isRunning = false;
                }
            }
        }

        private bool WaitForConnection()
        {
            if (_pipeServer == null) { return false; }

            // Wait for a client to connect
            LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connecting pipe server", null, true);
            BroadcastStatusUpdate(PipeStatus.WaitingForConnection, PipeMessage.Status);
            // Cleared first, so a completion from an earlier operation cannot release this wait.
            _completeAction.Reset();

            _pipeServer.BeginWaitForConnection(delegate(IAsyncResult iar)
            {
                try
                {
                    NamedPipeServerStream connectedServer = (NamedPipeServerStream)iar.AsyncState;
                    if (connectedServer != null)
                    {
                        // Complete the asynchronous waiting for a client to connect.
                        connectedServer.EndWaitForConnection(iar);
                        _completeAction.Set();
                    }
                    else
                    {
                        throw new Exception("NamedPipeServerStream: IsConnected = False");
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Terminated.  Don't log
                    LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connecting pipe server", "Cancelled", false);
                    // Disposing the stream while the wait is pending makes EndWaitForConnection
                    // throw ObjectDisposedException, which is treated as a cancel rather than an
                    // error.
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    _cancelAction.Set();
                }
                catch (Exception ex)
                {
                    LogError(Tools.Logging.EventCatagory.Connection, "Connecting pipe server", ex);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    _cancelAction.Set();
                }
            }, _pipeServer);

            // Wait for any events
            if (WaitHandle.WaitAny(new WaitHandle[] { _completeAction, _cancelAction }) == 1)
            {
                // WaitAny returns the index of the handle that fired, and index 1 is
                // _cancelAction. If both handles are set, the lower index wins, so a finished
                // connect beats a cancel.
                LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connecting pipe server", "Cancelled", false);
                BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                return false;
            }
            else
            {
                LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connected pipe server", "Success", true);
                BroadcastStatusUpdate(PipeStatus.ConnectedForRead, PipeMessage.Status);
                return true;
            }
        }

        private bool WaitForInput()
        {
            // Wait for input
            if (_pipeServer.IsConnected == false) { return false; }

            // Only 255 bytes are read per call, which leaves room for the terminator written at
            // buffer[bytesRead]. As UTF-16, that is about 127 characters per read. A longer
            // message arrives split across several PipeMessageReceived calls.
            byte[] buffer = new byte[256];
            // Reset before each read so that only this read's callback releases the wait below.
            _completeAction.Reset();

            // The callback runs on another thread and sets _completeAction for data, end of stream
            // or error alike.
            _pipeServer.BeginRead(buffer, 0, 255, delegate(IAsyncResult iar)
            {
                try
                {
                    int bytesRead = _pipeServer.EndRead(iar);
                    if (bytesRead > 0)
                    {
                        // Send back to UI
                        buffer[bytesRead] = 0;
                        // Only the first bytesRead bytes are decoded. For example, 10 bytes give 5
                        // characters; with 9 bytes the decoder yields 4 and keeps the odd byte for
                        // the next read.
                        char[] chars = new char[_decoder.GetCharCount(buffer, 0, bytesRead)];
                        int charCount = _decoder.GetChars(buffer, 0, bytesRead, chars, 0);
                        var str = new string(chars, 0, charCount);
                        BroadcastMessageUpdate(str);
                        PipeMessageReceived(this, str);
                        _completeAction.Set();
                    }
                    else
                    {
                        // Connection terminated
                        LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Reading pipe server", "Terminating", false);
                        // A zero-byte read means the client closed its end. The wait is still
                        // released and WaitForInput returns true, which leaves the IsConnected
                        // check in the read loop to stop reading.
                        BroadcastStatusUpdate(PipeStatus.ConnectedForRead, PipeMessage.Status);
                        _completeAction.Set();
                    }
                }
                catch (Exception ex)
                {
                    LogError(Tools.Logging.EventCatagory.Connection, "Reading pipe server", ex);
                    BroadcastStatusUpdate(PipeStatus.ConnectedForRead, PipeMessage.Error);
                    _completeAction.Set();
                }
            }, null);

            // Wait for any events
            if (WaitHandle.WaitAny(new WaitHandle[] { _completeAction, _cancelAction }) == 1)
            {
                LogStatusUpdate(Tools.Logging.EventCatagory.Connection, "Connected pipe server", "Cancelled", false);
                BroadcastStatusUpdate(PipeStatus.ConnectedForRead, PipeMessage.Status);

                return false;
            }

            return true;
        }


        #region IDisposable

        private bool disposed;

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Stops and joins the thread; Terminate returns at once if the thread was never
                // started or has already stopped.
                Terminate();

                disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion
    }
}
