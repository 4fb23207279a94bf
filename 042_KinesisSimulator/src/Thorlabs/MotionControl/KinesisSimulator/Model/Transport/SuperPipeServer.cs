/*
 * Reads UTF-16 text from an inbound local named pipe on a background thread and hands each message
 * to the ITransportOwner registered for its "[id]" prefix. ConstructInstance creates the single
 * instance, Instance returns it and TerminateInstance releases it. Initialize starts
 * ThreadStartProc, which creates the pipe, waits for one client and reads until that client goes
 * away, then creates a new pipe for the next one; Terminate signals _cancelAction and joins the
 * thread. Both kinds of wait use the same two AutoResetEvents: the async callbacks set
 * _completeAction, while Terminate or a failed connect sets _cancelAction, and the thread blocks
 * in WaitHandle.WaitAny on both. RegisterCallback adds and removes owners under the static lock.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    /// <summary>
    /// Super Pipe Server class.
    /// </summary>
    public class SuperPipeServer : PipeBase, IPipeServerMethods
    {
        #region Fields

        private Thread _thread;
        /// <summary>
        /// The loop flag for ThreadStartProc and the value IsRunning returns; Initialize sets it,
        /// and Terminate, a failed connect or any exception in the loop clears it.
        /// </summary>
        private bool _isRunning;

        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// One decoder serves a whole connection, so a UTF-16 character split across two reads is
        /// finished by the next read; it is reset at the start of each connection cycle.
        /// </summary>
        private readonly Decoder _decoder = Encoding.Unicode.GetDecoder();
        /// <summary>
        /// Set by Terminate or by a failed connect callback; WaitAny reports it as index 1, and the
        /// AutoResetEvent clears itself once that wait has taken it.
        /// </summary>
        private readonly AutoResetEvent _cancelAction = new AutoResetEvent(false);
        /// <summary>
        /// Set by the connect and read callbacks whenever they finish, with data, at end of stream
        /// or after an error; it is reset before each async call.
        /// </summary>
        private readonly AutoResetEvent _completeAction = new AutoResetEvent(false);

        protected const string _superPipeName = "Thorlabs.MotionControl.KinesisToSimulator";

        /// <summary>
        /// Reads ask for BUFFER_SIZE - 2 = 8190 bytes, so the write to buffer[byteCount] in
        /// WaitForInput stays inside the 8192-byte array.
        /// </summary>
        private const ushort BUFFER_SIZE = 8192;

        private static readonly Object _lockObject = new Object();

        private static SuperPipeServer _instance;

        /// <summary>
        /// Maps the channel ID taken from a message prefix to the owner that handles it; it is read
        /// and changed only under _lockObject.
        /// </summary>
        private readonly Dictionary<int, ITransportOwner> _listeners = new Dictionary<int, ITransportOwner>();

        private bool disposed;

        private Logger _logger;

        public static IPipeServerMethods Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new Exception("SuperPipeServer not yet created");
                }

                return _instance;
            }
        }

        public static SuperPipeServer ConstructInstance(int id)
        {
            if (_instance != null)
            {
                throw new Exception("Cannot create multiple instances of SuperPipeServer");
            }

            _instance = new SuperPipeServer(_superPipeName, id);

            return _instance;
        }

        public static void TerminateInstance()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        #endregion

        #region Constructors

        private SuperPipeServer(string name, int pipeID) : base(pipeID)
        {
            _pipeName = name;
            _logger = new Logger(pipeID);
        }
        #endregion

        #region Dispose Methods

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                Terminate();
                disposed = true;

                if (disposing)
                    GC.SuppressFinalize(this);
            }
        }
        #endregion

        public override bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Does nothing while a thread already exists. _isRunning is set before Start so that the
        /// loop's first check passes.
        /// </summary>
        public void Initialize()
        {
            lock (_lockObject)
            {
                if (_thread != null)
                {
                    return;
                }

                _isRunning = true;

                _thread = new Thread(ThreadStartProc)
                {
                    Name = "Pipe Server Thread:" + _pipeName
                };

                _thread.Start();
            }
        }

        /// <summary>
        /// Clearing _isRunning ends the outer loop, and _cancelAction wakes the thread from
        /// whichever WaitAny it is blocked in. Join waits until the thread has closed its pipe and
        /// left the loop, and _thread is cleared so Initialize can start again.
        /// </summary>
        public void Terminate()
        {
            lock (_lockObject)
            {
                if (_thread == null)
                {
                    return;
                }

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
        /// A null listener unregisters the ID; a non-null one is added only when the ID is free, so
        /// an existing owner is never replaced: registering ID 2 twice keeps the first owner.
        /// </summary>
        public void RegisterCallback(int id, ITransportOwner listener)
        {
            lock (_lockObject)
            {
                if (listener == null)
                {
                    if (_listeners.ContainsKey(id))
                    {
                        _logger.LogStatusUpdate(EventCatagory.PipeServer, "Unregistering ID", id.ToString());

                        _listeners.Remove(id);
                    }
                }

                if (listener != null)
                {
                    if (!_listeners.ContainsKey(id))
                    {
                        _logger.LogStatusUpdate(EventCatagory.PipeServer, "Registering ID", id.ToString());

                        _listeners[id] = listener;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID; the lock is released before the caller runs
        /// ProcessMessage on the result.
        /// </summary>
        private ITransportOwner GetListener(int id)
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

        /// <summary>
        /// Each pass of the outer loop serves one client connection. A cancelled or failed wait for
        /// a connection, or any exception, clears _isRunning and ends the thread, while a client
        /// that disconnects only ends the inner read loop and the next pass creates a fresh pipe.
        /// </summary>
        private void ThreadStartProc()
        {
            while (_isRunning)
            {
                try
                {
                    _logger.LogStatusUpdate(EventCatagory.Communications, "Starting Pipe Server", null, true);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                    // Clears any cancel left over from a previous cycle; a Terminate call that
                    // lands just before this point is caught by the check below.
                    _cancelAction.Reset();
                    if (!_isRunning) break;
                    _decoder.Reset();

                    // The pipe is inbound only, allows one instance and uses byte mode; the
                    // asynchronous option is needed for BeginWaitForConnection and BeginRead,
                    // which work with the wait handles.
                    _pipeServer = new NamedPipeServerStream(
                        _pipeName,
                        PipeDirection.In,
                        1,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous);

                    if (!WaitForConnection())
                    {
                        _pipeServer.Dispose();
                        _pipeServer = null;
                        _isRunning = false;
                        break;
                    }

                    // The body is empty because each WaitForInput call handles one read; the loop
                    // ends when the client disconnects or a cancel makes WaitForInput return
                    // false.
                    do
                    {
                    } while (_pipeServer.IsConnected && WaitForInput());

                    // The pipe is still connected here only when the read loop ended on a cancel,
                    // and it is closed before it is disposed.
                    if (_pipeServer.IsConnected)
                    {
                        _pipeServer.Close();

                        _logger.LogStatusUpdate(EventCatagory.Communications, "Connecting Pipe Server", "Disconnected by client");

                        StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);
                    }

                    // The stream is disposed at the end of every cycle, and the next pass builds a
                    // new one.
                    _pipeServer.Dispose();
                }
                catch (Exception e)
                {
                    _logger.LogError(EventCatagory.Exceptions, "Connecting to pipe", e);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Error);

                    _isRunning = false;
                }
            }
        }

        /// <summary>
        /// Returns true once a client has connected, and false when there is no pipe or when
        /// _cancelAction wins the wait, whether Terminate or the callback's error path set it.
        /// </summary>
        private bool WaitForConnection()
        {
            if (_pipeServer == null)
            {
                return false;
            }

            _logger.LogStatusUpdate(EventCatagory.Communications, "Connecting pipe server", null, true);

            StatusEvent.BroadcastStatusUpdate(StatusType.WaitingForConnection);

            // Cleared so that a signal left over from an earlier read does not count as a
            // completed connection.
            _completeAction.Reset();

            _pipeServer.BeginWaitForConnection(iar =>
            {
                try
                {
                    // The pipe arrives through the async state, the last argument given to
                    // BeginWaitForConnection.
                    var p = (NamedPipeServerStream)iar.AsyncState;

                    if (p != null)
                    {
                        p.EndWaitForConnection(iar);

                        _completeAction.Set();
                    }
                    else
                    {
                        throw new Exception("NamedPipeServerStream: IsConnected = False");
                    }
                }
                catch (ObjectDisposedException)
                {
                    // The stream was disposed while the wait was pending; this is treated as a
                    // cancel.
                    _logger.LogStatusUpdate(EventCatagory.Communications, "Connecting pipe server", "Cancelled", false);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                    _cancelAction.Set();
                }
                catch (Exception e)
                {
                    _logger.LogError(EventCatagory.Exceptions, "Connecting pipe server", e);

                    StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected, MessageType.Error);

                    _cancelAction.Set();
                }

            }, _pipeServer);

            //wait for connection complete
            WaitHandle[] waitList = { _completeAction, _cancelAction };
            // Blocks until one of the two events is set; the array order makes index 0 completion
            // and index 1 cancel.
            int iRet = WaitHandle.WaitAny(waitList);

            if (iRet == 1)
            {
                _logger.LogStatusUpdate(EventCatagory.Communications, "Connecting pipe server", "Cancelled", false);

                StatusEvent.BroadcastStatusUpdate(StatusType.Disconnected);

                return false;
            }

            _logger.LogStatusUpdate(EventCatagory.Communications, "Connected pipe server", "Success");

            StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForRead);

            return true;
        }

        /// <summary>
        /// Handles one read per call. It returns true after the read callback has finished,
        /// including at end of stream and after an error, and false when the pipe is not connected
        /// or a cancel wins the wait.
        /// </summary>
        private bool WaitForInput()
        {
            if (_pipeServer.IsConnected == false)
            {
                return false;
            }

            // Each call gets a new buffer, so a callback still running after a cancel writes only
            // into its own array.
            Byte[] buffer = new Byte[BUFFER_SIZE];
            _completeAction.Reset();

            _pipeServer.BeginRead(
                buffer, 
                0, 
                (BUFFER_SIZE - 2), 
                iar =>
                {
                    try
                    {
                        int byteCount = _pipeServer.EndRead(iar);

                        // A count of zero means the client closed its end of the pipe.
                        if (byteCount > 0)
                        {
                            //truncate to 0 if all data removed
                            buffer[byteCount] = 0;
                            // The decoder keeps an odd byte left at the end of a read for the
                            // next one. Messages that arrive together are split before each
                            // "[id]" prefix; one longer than a read still arrives in parts, the
                            // later ones without a prefix.
                            char[] chars = new char[_decoder.GetCharCount(buffer, 0, byteCount)];
                            // For example, 11 bytes give 5 characters here, and the eleventh byte
                            // stays in the decoder for the next read.
                            int charCount = _decoder.GetChars(buffer, 0, byteCount, chars, 0);

                            // The zero-width lookahead keeps each "[digits]" prefix attached to
                            // its message, so "[1]AB[2]CD" splits into "[1]AB" and "[2]CD"; any
                            // empty part is skipped below.
                            foreach (String part in Regex.Split(new String(chars, 0, charCount), @"(?=\[\d+\])"))
                            {
                                if (part.Length == 0)
                                {
                                    continue;
                                }

                                String message = part;

                                //look for id prefix
                                int id = 0;
                                // Without a valid prefix the ID stays 0, so the message goes to the
                                // owner registered as 0, if there is one. A non-numeric ID throws and
                                // is logged, and the rest of the read is dropped.
                                if (message.StartsWith("["))
                                {
                                    int rBracket = message.IndexOf(']');
                                    // At least one character must sit between the brackets, so
                                    // "[]x" keeps ID 0 and its whole text.
                                    if (rBracket > 1)
                                    {
                                        // For example, "[12]MOVE" gives ID 12 and the message
                                        // "MOVE".
                                        id = int.Parse(message.Substring(1, rBracket - 1));
                                        message = message.Substring(rBracket + 1);
                                    }
                                }

                                _logger.LogCommsUpdate(ExtendedLoggingCatagory.RawSocketCommunication, id, message);

                                MessageEvent.BroadcastMessageUpdate(message);

                                var messageListener = GetListener(id);
                                // A message for an ID with no registered owner is still logged and
                                // broadcast but is then dropped.
                                messageListener?.ProcessMessage(this, message);
                            }

                            // Set only after every part has been dispatched, so all ProcessMessage
                            // calls for one read finish before the next read starts.
                            _completeAction.Set();
                        }
                        else
                        {
                            // At end of stream the completion event is still set; the caller's
                            // loop then checks IsConnected before it reads again.
                            _logger.LogStatusUpdate(EventCatagory.Communications, "Reading pipe server", "Terminating", false);

                            StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForRead);

                            _completeAction.Set();
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(EventCatagory.Exceptions, "Reading pipe server", e);

                        StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForRead, MessageType.Error);

                        // An error also sets completion, so the thread goes on to try another read
                        // instead of stopping.
                        _completeAction.Set();
                    }


                }, null);

            //wait for read complete
            WaitHandle[] waitList = { _completeAction, _cancelAction };
            int iRet = WaitHandle.WaitAny(waitList);

            // Index 1 is _cancelAction.
            if (iRet == 1)
            {
                _logger.LogStatusUpdate(EventCatagory.Communications, "Connected pipe server", "Cancelled", false);

                StatusEvent.BroadcastStatusUpdate(StatusType.ConnectedForRead);

                return false;
            }

            return true;
        }
    }
}
