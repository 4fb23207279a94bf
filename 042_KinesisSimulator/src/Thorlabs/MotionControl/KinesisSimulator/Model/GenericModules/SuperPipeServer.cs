/*
 * Single-instance reader for the inbound pipe. Initialize starts a dedicated thread that creates a
 * one-client pipe, waits for a connection, and reads until the client leaves or Terminate cancels,
 * then opens a new pipe after each disconnect. Asynchronous connect and read callbacks report back
 * through two auto-reset events, which the thread waits on together. The id-to-listener map is
 * shared across threads under a static lock, and listeners run on the read callback.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Read-only side of the link: a dedicated thread accepts one client at a time, splits each
    /// read before every "[id]" prefix, takes the prefix off each part and routes the rest to the
    /// listener registered for that id.
    /// </summary>
    public class SuperPipeServer : PipeBase, IPipeServerMethods
    {
        #region Singleton Management

        private Thread _thread;
        /// <summary>
        /// Written by Initialize, Terminate and the server thread; the thread loop keeps going
        /// while it is true.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Signalled by Terminate or by a failed connection callback; it is index 1 in both WaitAny
        /// arrays, so that index means cancel.
        /// </summary>
        private readonly AutoResetEvent _cancelAction = new AutoResetEvent(false);
        /// <summary>
        /// Signalled when a connection or a read completes, even with an error, and reset before
        /// each wait.
        /// </summary>
        private readonly AutoResetEvent _completeAction = new AutoResetEvent(false);

        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Holds a trailing odd byte across reads, and is reset for each new connection so a
        /// partial character does not carry over to the next client.
        /// </summary>
        private readonly Decoder _decoder = Encoding.Unicode.GetDecoder();
        /// <summary>
        /// Guarded by _lockObject, since registration and the read callbacks run on different
        /// threads.
        /// </summary>
        private readonly Dictionary<int, IPipeServerOwner> _listeners = new Dictionary<int, IPipeServerOwner>();
        private static SuperPipeServer _instance = null;
        private static readonly object _lockObject = new object();

        protected const string _superPipeName = "Thorlabs.MotionControl.KinesisToSimulator";

        private bool disposed = false;
        private const ushort BUFFER_SIZE = 1024;

        public static IPipeServerMethods Instance
        {
            get
            {
                if (_instance == null)
                    throw new Exception("SuperPipeServer not yet created");                
                return _instance;
            }
        }

        /// <summary>
        /// Only one instance may exist; the given id is kept for logging, and the pipe name is
        /// fixed to the Kinesis-to-simulator name.
        /// </summary>
        public static SuperPipeServer ConstructInstance(int id)
        {
            if (_instance != null)
                throw new Exception("Cannot create multiple instances of SuperPipeServer");

            _instance = new SuperPipeServer(_superPipeName, id);
            return _instance;
        }

        public static void TerminateInstance()
        {
            if (_instance == null) return;
            _instance.Dispose();
            _instance = null;
        }

        private SuperPipeServer(string name, int pipeID) : base(pipeID)
        {
            _pipeName = name;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                Terminate();               
                disposed = true;
                if (disposing) GC.SuppressFinalize(this);
            }
        }
        #endregion
     
        #region Interface

        public override bool IsRunning => _isRunning;

        /// <summary>
        /// Does nothing while a thread object exists, including one that has stopped on its own,
        /// until Terminate clears it.
        /// </summary>
        public void Initialize()
        {
            lock (_lockObject)
            {
                if (_thread != null) return;

                _isRunning = true;
                _thread = new Thread(ThreadStartProc) { Name = "Pipe Server Thread:" + _pipeName };
                _thread.Start();
            }
        }

        /// <summary>
        /// Clears the running flag before signalling cancel, so the thread sees the stop through
        /// either the flag or the event. It then waits for the thread to finish while holding the
        /// lock.
        /// </summary>
        public void Terminate()
        {
            lock (_lockObject)
            {
                if (_thread == null) return;

                _isRunning = false;
                _cancelAction.Set();
                _thread.Join();
                _thread = null;
            }
        }

        public bool IsRegistered(int id)
        {
            lock (_lockObject)
            {
                return _listeners.ContainsKey(id);
            }
        }

        /// <summary>
        /// A null listener removes the id, and a non-null one is added only if the id is free.
        /// Registering id 5 twice keeps the first listener, so to replace it, pass null first.
        /// </summary>
        public void RegisterCallback(int id, IPipeServerOwner listener)
        {
            lock (_lockObject)
            {
                if (listener == null && _listeners.ContainsKey(id))
                {
                    LogStatusUpdate(EventCatagory.StatusDetail, "Unregistering ID", id.ToString(), true);
                    _listeners.Remove(id);
                }

                if (listener != null && !_listeners.ContainsKey(id))
                {
                    LogStatusUpdate(EventCatagory.StatusDetail, "Registering ID", id.ToString(), true);
                    _listeners[id] = listener;
                }
            }
        }

        /// <summary>
        /// Returns null for an unregistered id, so the read callback delivers that message to no
        /// one.
        /// </summary>
        private IPipeServerOwner GetListener(int id)
        {
            lock (_lockObject)
            {
                if (_listeners.ContainsKey(id))
                {
                    return _listeners[id];
                }
            }
            return null;
        }

        #endregion

        #region Private methods

        private void ThreadStartProc()
        {
            while (_isRunning)
            {
                try
                {
                    LogStatusUpdate(EventCatagory.Information, "Starting Pipe Server", null, true);
                    BroadcastStatusUpdate(PipeStatus.Disconnected);

                    // Clears a cancel left over from the previous connection. Checking the flag
                    // afterwards catches a Terminate whose signal this reset would swallow.
                    _cancelAction.Reset();
                    if (!_isRunning) break;
                    _decoder.Reset();
                                         
                    _pipeServer = new NamedPipeServerStream(
                        _pipeName,                                  // The unique pipe name.
                        PipeDirection.In,                           // The pipe is inbound only
                        1,                                          // Only 1 client can connect
                        PipeTransmissionMode.Byte,                  // The data is treated as a byte stream
                        PipeOptions.Asynchronous                    // Causes Begin* methods on pipe server        
                        );

                    //Asynchronously wait for the client to connect
                    if (!WaitForConnection())
                    {
                        // A cancelled or failed wait ends the thread, and because _thread stays
                        // set, Initialize cannot restart it before Terminate runs.
                        _pipeServer.Dispose();
                        _pipeServer = null;
                        _isRunning = false;
                        return;
                    }
                                        
                    //Check we are still connected and haven't told it to exit
                    while (_pipeServer.IsConnected && WaitForInput()) ;

                    // Each pass of the loop above handles one read and stops when the client
                    // disconnects or WaitForInput is cancelled. A pipe still connected here was
                    // left by a cancel, so it is closed.
                    if (_pipeServer.IsConnected)
                    {
                        _pipeServer.Close();
                        LogStatusUpdate(EventCatagory.Information, "Connecting Pipe Server", "Disconnected by client", true);
                        BroadcastStatusUpdate(PipeStatus.Disconnected);
                    }

                    _pipeServer.Dispose();
                }
                catch (Exception ex)
                {
                    // Any exception ends the thread instead of starting a new pipe.
                    LogError(EventCatagory.Error, "Connecting to pipe", ex);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    _isRunning = false;
                }
            }
        }

        /// <summary>
        /// Returns true once a client connects, and false when the wait is cancelled or fails.
        /// </summary>
        private bool WaitForConnection()
        {
            if (_pipeServer == null) return false;

            LogStatusUpdate(EventCatagory.Information, "Connecting pipe server", null, true);
            BroadcastStatusUpdate(PipeStatus.WaitingForConnection);

            // Clears a completion left by an earlier read, so only this connect can release the
            // wait below.
            _completeAction.Reset();

            // Wait for a connection to be asynchronously received
            _pipeServer.BeginWaitForConnection(
                iar =>
                {
                    try
                    {
                        // The pipe is passed as the callback state, so the callback ends the wait
                        // on the same stream it began on.
                        var pipe = (NamedPipeServerStream)iar.AsyncState;

                        if (pipe != null)
                        {
                            pipe.EndWaitForConnection(iar);
                            _completeAction.Set();
                        }
                        else throw new Exception("NamedPipeServerStream: IsConnected = False");                        
                    }
                    //Occurs when we call dispose on the object
                    catch (System.ObjectDisposedException)
                    {
                        // Disposing the stream during the wait ends it with this exception, and
                        // signalling cancel releases the thread.
                        LogStatusUpdate(EventCatagory.Information, "Connecting pipe server", "Cancelled", false);
                        BroadcastStatusUpdate(PipeStatus.Disconnected);
                        _cancelAction.Set();
                    }
                    catch (Exception ex)
                    {
                        LogError(EventCatagory.Error, "Connecting pipe server", ex);
                        BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                        _cancelAction.Set();
                    }
                }, _pipeServer);

            // WaitAny returns the lowest signalled index, so a completion wins over a cancel set
            // at the same time.
            if (WaitHandle.WaitAny(new WaitHandle[] { _completeAction, _cancelAction }) == 1)
            {
                LogStatusUpdate(EventCatagory.Information, "Connecting pipe server", "Cancelled", false);
                BroadcastStatusUpdate(PipeStatus.Disconnected);
                return false;
            }

            LogStatusUpdate(EventCatagory.Information, "Connected pipe server", "Success", true);
            BroadcastStatusUpdate(PipeStatus.ConnectedForRead);
            return true;
        }

        /// <summary>
        /// Reads once and returns true when that read completes, whether with data, end of stream
        /// or an error. It returns false on cancel, which ends the reading loop.
        /// </summary>
        private bool WaitForInput()
        {

            if (!_pipeServer.IsConnected) return false;

            byte[] buffer = new byte[1024];
            _completeAction.Reset();

            // Reads at most 1022 bytes into the 1024-byte buffer, so the zero written at
            // buffer[read] stays inside it.
            _pipeServer.BeginRead(buffer, 0, buffer.Length - 2,
                iar =>
                {
                    try
                    {
                        // Runs on the read's completion callback rather than the server thread,
                        // and so do the listeners called below.
                        var read = _pipeServer.EndRead(iar);
                        if (read > 0)
                        {
                            buffer[read] = 0;
                            // The decoder keeps an odd byte left at the end of a read for the
                            // next one. Messages that arrive together are split before each
                            // "[n]" prefix; one longer than a read still arrives in parts, the
                            // later ones without a prefix.
                            char[] chars = new char[_decoder.GetCharCount(buffer, 0, read)];
                            // For example, 11 bytes decode to 5 characters, and the eleventh byte
                            // waits in the decoder.
                            int charCount = _decoder.GetChars(buffer, 0, read, chars, 0);
                            // The lookahead keeps each prefix on its part, so "[3]AB[4]C" splits
                            // into "", "[3]AB" and "[4]C", and the empty leading part is skipped.
                            foreach (var part in Regex.Split(new string(chars, 0, charCount), @"(?=\[\d+\])"))
                            {
                                if (part.Length == 0) continue;
                                var str = part;
                                int id = 0;
                                // Text with no "[n]" prefix, or with an empty "[]" (idx is 1), keeps
                                // id 0 and is passed on unchanged. A non-numeric id throws and is
                                // logged below, and the rest of the read is dropped.
                                if (str.StartsWith("["))
                                {
                                    var idx = str.IndexOf(']');
                                    if (idx > 1)
                                    {
                                        // For "[12]MOVE" idx is 3, so id is 12 and the text passed
                                        // on is "MOVE".
                                        id = int.Parse(str.Substring(1, idx - 1));
                                        str = str.Substring(idx + 1);
                                    }
                                }

                                LogCommsUpdate(ExtendedLoggingCatagory.PipeRead, id, str);
                                BroadcastMessageUpdate(str);
                                // Every part is logged and broadcast, but only an id with a
                                // registered listener is delivered.
                                GetListener(id)?.ProcessMessage(this, str);
                            }
                            
                            _completeAction.Set();
                        }
                        else
                        {
                            // A zero-byte read means the client closed its end; completing lets
                            // the loop condition re-check IsConnected.
                            LogStatusUpdate(EventCatagory.Information, "Reading pipe server", "Terminating", false);
                            BroadcastStatusUpdate(PipeStatus.ConnectedForRead);
                            _completeAction.Set();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read error still signals completion, so the loop tries another read if
                        // the pipe remains connected.
                        LogError(EventCatagory.Error, "Reading pipe server", ex);
                        BroadcastStatusUpdate(PipeStatus.ConnectedForRead, PipeMessage.Error);
                        _completeAction.Set();
                    }
                }, null);

            if (WaitHandle.WaitAny(new WaitHandle[] { _completeAction, _cancelAction }) == 1)
            {
                LogStatusUpdate(EventCatagory.Information, "Connected pipe server", "Cancelled", false);
                BroadcastStatusUpdate(PipeStatus.ConnectedForRead);
                return false;
            }
            return true;
        }
        #endregion

    }
}
