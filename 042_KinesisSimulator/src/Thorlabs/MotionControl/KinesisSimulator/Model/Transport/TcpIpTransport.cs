using Thorlabs.MotionControl.Tools.Logging;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    /// <summary>
    /// Serves one channel. The shared listener accepts a socket, and then a receive thread splits
    /// the bytes into messages for the owner.
    /// </summary>
    public class TcpIpTransport : TransportBase
    {
        #region Fields

        /// <summary>
        /// The length of a message header.
        /// </summary>
        private const int APT_HEADER_LENGTH = 6;

        /// <summary>
        /// The message listener used for communications.
        /// </summary>
        private ITransportOwner _listener;

        /// <summary>
        /// The connected status.
        /// </summary>
        private bool _connected;

        /// <summary>
        /// Server thread process
        /// </summary>
        private Thread _thread;

        /// <summary>
        /// Connection socket
        /// </summary>
        private Socket _socket;

        /// <summary>
        /// Server thread start-stop control
        /// </summary>
        private RunningStates _runningState;

        private ComSpec _comSpec;

        #endregion

        #region Constructors

        internal TcpIpTransport(int id, ComSpec comSpec) : base(id)
        {
            _comSpec = comSpec;
        }

        #endregion

        #region Public Methods

        public override void InitiateComms(ITransportOwner listener)
        {
            IPEndPoint ipEndpoint = null;
            
            try
            {
                // Any failure to resolve the endpoint is wrapped, so the caller sees a single
                // exception type.
                ipEndpoint = _comSpec.GetIPEndPoint();
            }
            catch (Exception e)
            {
                throw new Exception("Error Initiatiating TCP IP comms", e);
            }

            _logger.LogStatusUpdate(
                EventCatagory.Communications, 
                String.Format("Connecting TCPIP transport - adding endpoint {0} to listener for channel {1}", ipEndpoint.ToString(), ID));

            _listener = listener;

            //  this calls LaunchProcess after delegate
            OnClientAcceptDelegate listenerRecv = new OnClientAcceptDelegate(LaunchProcess);

            // The result is ignored, so a duplicate endpoint or ID fails silently and only leaves
            // a warning in the log.
            TcpIpListener.Instance.AddEndPoint(ipEndpoint, listenerRecv, ID);
        }

        public override void CloseComms()
        {
            // The stop flag is checked only between Receive calls, so the socket is closed to
            // release a blocked Receive before the Join.
            _runningState = RunningStates.Stopped;

            _logger.LogStatusUpdate(
                EventCatagory.Communications, 
                String.Format("Disconnecting TCPIP transport - closing channel {0} thread", ID));

            StopReceiveThread();
            
            TcpIpListener.Instance.RemoveEndPoint(ID);

            _connected = false;
        }
        #endregion

        #region Properties

        public override bool IsConnected
        {
            // This is false until a client has been accepted and LaunchProcess has run.
            get { return _connected && _socket != null && _socket.Connected; }
        }

        /// <summary>
        /// Runs on the listener thread. Each accept stops the previous receive thread before
        /// replacing _socket and _thread.
        /// </summary>
        public void LaunchProcess(System.Net.Sockets.Socket socket)
        {
            StopReceiveThread();
            _connected = true;
            _thread = new Thread(ThreadStartProc);
            _socket = socket;
            _runningState = RunningStates.Running;

            //  begin received loop
            _thread.Start();
        }

        private void StopReceiveThread()
        {
            Socket socket = _socket;
            if (socket != null)
            {
                socket.Close();
            }

            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }
        }

        private int GetMessageLength(byte[] data, int startIndex, int noOfDataBytes)
        {
            // A value of 0 means fewer than 6 bytes remain from startIndex, and that ends the
            // parsing loop.
            if ((noOfDataBytes - startIndex >= APT_HEADER_LENGTH) && (startIndex < noOfDataBytes))
            {
                // if long message then this bit is set
                if ((data[startIndex + 4] & 0x80) != 0)
                {
                    // message length is APT_HEADER_LENGTH + length of data in extra string
                    return (APT_HEADER_LENGTH + (data[startIndex + 3] * 0x100) + data[startIndex + 2]);
                }

                // short message
                return APT_HEADER_LENGTH;
            }

            // error
            return 0;
        }

        /// <summary>
        /// A message split across reads is kept at the start of the buffer and completed by the
        /// following Receive calls.
        /// </summary>
        private void ThreadStartProc()
        {
            try
            {
                StateObject state = new StateObject();
                state.WorkSocket = _socket;
                int pending = 0;

                while (_runningState == RunningStates.Running)
                {
                    if (pending == state.Buffer.Length)
                    {
                        Array.Resize(ref state.Buffer, state.Buffer.Length * 2);
                    }

                    int bytesRead = _socket.Receive(state.Buffer, pending, state.Buffer.Length - pending, SocketFlags.None);

                    if (bytesRead == 0)
                    {
                        _logger.LogStatusUpdate(EventCatagory.Communications, "TCPIP transport remote host has shutdown socket");

                        _runningState = RunningStates.Stopped;
                    }
                    else
                    {
                        int messageOffset = 0;
                        int messageLength = 0;
                        int noMessages = 0;
                        int available = pending + bytesRead;

                        //  Read the next message from the buffer passing it over and repeat until the buffer is exhausted
                        while ((messageLength = GetMessageLength(state.Buffer, messageOffset, available)) > 0
                            && messageLength <= available - messageOffset)
                        {
                            noMessages++;

                            // Only messages held whole in the buffer are passed on, one character
                            // per byte (Latin-1), so any bytes and odd lengths come back unchanged.
                            string messageStr = Encoding.GetEncoding(28591).GetString(state.Buffer, messageOffset, messageLength);

                            _listener.ProcessMessage(this, messageStr);

                            //  On to next message
                            messageOffset += messageLength;

                            // The count is capped at 1024/6=170 messages per buffer, which guards
                            // against a length that keeps returning a value without moving
                            // forward.
                            if (noMessages > state.Buffer.Length / APT_HEADER_LENGTH)
                            {
                                throw new Exception(String.Format(
                                    "Suspected error in call to TcpIpTransport GetMessageLength - identified {0} messages in buffer of length {1}",
                                    noMessages, state.Buffer.Length));
                            }
                        }

                        pending = available - messageOffset;
                        System.Buffer.BlockCopy(state.Buffer, messageOffset, state.Buffer, 0, pending);

                        _logger.LogCommsUpdate(ExtendedLoggingCatagory.RawSocketCommunication, 
                            String.Format("TCPIP transport read {0} byte from socket", bytesRead));
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(EventCatagory.Exceptions, "TCPIP transport exception", e);
            }
            finally
            {
                if (_socket != null)
                {
                    try
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(EventCatagory.Exceptions, "Error shutting down socket {0}", e);
                    }

                    // The socket is always closed and cleared, so IsConnected becomes false when
                    // the thread ends.
                    _socket.Close();
                    _socket = null;
                }

                _logger.LogStatusUpdate(EventCatagory.Communications, "Simulator TcpIp transport process ended");
            }
        }

        public override bool SendMessage(byte[] byteArray)
        {
            // This returns false if no client has been accepted yet, or once the receive thread
            // has cleared _socket.
            Socket socket = _socket;
            if (socket != null && socket.Connected && byteArray != null && byteArray.Length > 0)
            {
                return socket.Send(byteArray) == byteArray.Length;
            }
            return false;
        }

        #endregion
    }

    public class StateObject
    {
        /// <summary>
        /// Client socket.
        /// </summary>
        public Socket WorkSocket = null;

        /// <summary>
        /// Size of receive buffer.
        /// </summary>
        public const int BUFFER_SIZE = 1024;

        /// <summary>
        /// Receive buffer.
        /// </summary>
        public byte[] Buffer = new byte[BUFFER_SIZE];

        /// <summary>
        /// Received data string.
        /// </summary>
        public StringBuilder Sb = new StringBuilder();
    }
}
