/*
 * One background thread accepts TCP connections on several local endpoints, each tied to a channel
 * ID and to a callback that takes the accepted socket. AddEndPoint records an endpoint and its
 * callback and starts the thread if it is not running; RemoveEndPoint drops them and stops the
 * server once no endpoints are left. The thread rebuilds its listening sockets whenever
 * _listenerUpdateRequired is set, polls them with Socket.Select, accepts on the ready ones and
 * passes each new socket to its channel's callback. The dictionaries and the flag are shared
 * between callers and the thread under _lock, and CloseServer joins the thread and clears the
 * static instance.
 */
using Thorlabs.MotionControl.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class TcpIpListener : IListener
    {
        /// <summary>
        /// Thread locking object
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// End points to listen to
        /// </summary>
        private Dictionary<int, IPEndPoint> _endPoints = new Dictionary<int, IPEndPoint>();

        /// <summary>
        /// Accept callbacks keyed by channel ID, with the same keys as _endPoints; AddEndPoint adds
        /// to both together and the thread's finally block clears both.
        /// </summary>
        private Dictionary<int, OnClientAcceptDelegate> _listeners = new Dictionary<int, OnClientAcceptDelegate>();

        /// <summary>
        /// Listening sockets keyed by channel ID, used by the thread and replaced as a whole by
        /// UpdateListeners; an endpoint whose bind failed has no entry here.
        /// </summary>
        private Dictionary<int, Socket> listenerSockets = new Dictionary<int, Socket>();

        private RunningStates _runningState;
        private Thread _thread;
        private static TcpIpListener _instance;
        /// <summary>
        /// Static; it is created together with the first instance and kept for later ones.
        /// </summary>
        private static Logger _logger;

        /// <summary>
        /// Indicates if the list of listener endpoints has changed
        /// </summary>
        private bool _listenerUpdateRequired = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpIpListener()
        {
        }

        private static object _staticLock = new object();

        /// <summary>
        /// Creates the instance on first use; after CloseServer has cleared it, the next access
        /// builds a new listener with empty endpoint lists.
        /// </summary>
        internal static IListener Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_staticLock)
                    {
                        _instance = new TcpIpListener();
                        _logger = new Logger(_loggerEventID, true);
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Start the server thread
        /// </summary>
        public void StartServer()
        {
            // Checks only _runningState; AddEndPoint calls it while holding _lock.
            if (_runningState != RunningStates.Running)
            {
                _runningState = RunningStates.Running;

                _thread = new Thread(ThreadStartProc);

                _thread.Start();

                _logger.LogStatusUpdate(EventCatagory.Communications, String.Format("TCPIP listener process started"));
            }
        }

        /// <summary>
        /// Shut down
        /// </summary>
        public void CloseServer()
        {
            // Once the state is Stopped, the loop exits at its next check, after at most the
            // current pass's 100 ms Select and 1000 ms sleep, and Join waits for that exit.
            lock (_lock)
            {
                _runningState = RunningStates.Stopped;
            }

            if (_thread != null)
            {
                _thread.Join();
                
                _thread = null;
            }

            _logger.LogStatusUpdate(EventCatagory.Communications, String.Format("TCPIP listener stopped"));

            // Clears the static slot, so callers get a new listener from Instance after a stop.
            TerminateInstance();
        }

        /// <summary>
        /// Terminates the singleton
        /// </summary>
        private void TerminateInstance()
        {
            if (_instance != null)
            {
                lock (_staticLock)
                {
                    _instance = null;
                }
            }
        }

        /// <summary>
        /// Add TCP endpoint to listen to.
        /// </summary>
        public bool AddEndPoint(IPEndPoint endPoint, OnClientAcceptDelegate onClientAccept, int id)
        {
            // Matches on the endpoint value, which IPEndPoint compares by address and port, or on
            // the ID; a duplicate of either is logged and ignored, and true is returned in both
            // branches.
            lock(_lock)
            { 
                //  only add the same endpoint once
                if (!_endPoints.Values.Contains(endPoint) && !_endPoints.Keys.Contains(id))
                {
                    _endPoints.Add(id, endPoint);
                    _listeners.Add(id, onClientAccept);
                    // Makes the thread close and rebuild its sockets on its next pass so that the
                    // new endpoint is included.
                    _listenerUpdateRequired = true;

                    _logger.LogStatusUpdate(EventCatagory.Communications, 
                        String.Format("TCP IP Listener - added endpoint {0} to listener for channel {1}", endPoint.ToString(), id));

                    if (_runningState != RunningStates.Running)
                    {
                        StartServer();
                    }
                }
                else
                {
                    _logger.LogWarning("TCP IP Listener attempt to add end point failed, an identical entry already exists");
                }
            }

            return true;
        }

        /// <summary>
        /// Removing the last endpoint stops the server.
        /// </summary>
        public void RemoveEndPoint (int id)
        {
            bool closeRequired = false;

            lock (_lock)
            {
                if (_endPoints.Keys.Contains(id))
                {
                    _logger.LogStatusUpdate(EventCatagory.Communications,
                        String.Format("TCP IP Listener - removing endpoint for channel {0}", id));

                    _endPoints.Remove(id);
                }

                // The callback and the flag are handled even when the ID had no endpoint.
                _listeners.Remove(id);
                _listenerUpdateRequired = true;

                //  Shutdown the server if we're not expecting any more connections
                if (_runningState == RunningStates.Running && _endPoints.Count == 0)
                {
                    closeRequired = true;
                }
            }

            if (closeRequired)
            {
                // CloseServer is called outside the lock because it joins the thread, and the
                // thread takes _lock both in its loop and in its finally block.
                CloseServer();
            }
        }

        /// <summary>
        /// Start the server thread
        /// </summary>
        private void ThreadStartProc()
        {
            try
            {
                while (_runningState == RunningStates.Running)
                {
                    if (_listenerUpdateRequired)
                    {
                        // All sockets are closed and rebuilt, not only the changed ones, so
                        // existing channels stop listening for a moment during a rebuild.
                        foreach (Socket s in listenerSockets.Values)
                        {
                            s.Close();
                        }

                        listenerSockets = UpdateListeners();
                    }

                    // Select trims this list in place to the sockets with a pending connection, so
                    // the Contains test below picks out the ready ones.
                    var endpoints = listenerSockets.Select(pairop => pairop.Value).ToList();

                    if (endpoints.Count > 0)
                    {
                        // The timeout is in microseconds, so 100000 is 100 ms. With no sockets,
                        // Select is skipped and the list stays empty.
                        Socket.Select(endpoints, null, null, 100000);
                    }

                    foreach (var pair in listenerSockets)
                    {
                        var endpoint = pair.Value;

                        if (endpoints.Contains(pair.Value))
                        {
                            var transportId = pair.Key;

                            //  Find the callback delegate assocated
                            OnClientAcceptDelegate callback;
                            lock (_lock)
                            {
                                // The channel was removed after the sockets were built, so nothing
                                // is accepted for it.
                                if (!_listeners.TryGetValue(transportId, out callback))
                                {
                                    continue;
                                }
                            }

                            try
                            {
                                // Only sockets that Select marked as readable reach this Accept.
                                Socket sock = endpoint.Accept();

                                _logger.LogStatusUpdate(EventCatagory.Communications, String.Format("Simulator TcpIpListener accepted channel {0}", transportId));

                                //  launch this socket
                                callback(sock);
                            }
                            catch (SocketException se)
                            {
                                // An accept failure is logged and the loop goes on with the other
                                // sockets.
                                _logger.LogError(EventCatagory.Errors, "TCPIP Listener accept exception", se);
                            }
                        }
                    }

                    // Together with the 100 ms Select, each pass lasts at least about a second,
                    // which limits how quickly new endpoints are picked up and stop requests are
                    // noticed.
                    Thread.Sleep(1000);

                    // When every bind failed or no endpoints remain, the thread stops itself; a
                    // later AddEndPoint then starts it again because the state is no longer
                    // Running.
                    if (listenerSockets.Count == 0)
                    {
                        _runningState = RunningStates.Stopped;
                    }
                }

                _logger.LogStatusUpdate(EventCatagory.Communications, String.Format("TCPIP listener stopping"));
            }
            catch (Exception e)
            {
                _logger.LogError(EventCatagory.Exceptions, "TCPIP Listener exception", e);
            }
            finally
            {
                // The finally block also clears every endpoint and callback, so the channels must
                // be added again after a restart.
                foreach (var s in listenerSockets.Values)
                {
                    s.Close(100);
                }

                lock (_lock)
                {
                    _endPoints.Clear();
                    _listeners.Clear();
                    // Set so that a restarted thread rebuilds its sockets on its first pass.
                    _listenerUpdateRequired = true;
                }

                _logger.LogStatusUpdate(EventCatagory.Communications, "TCPIP Listener disposed");
            }
        }

        /// <summary>
        /// As wSockets are synchronous we need a list of listeners so that
        /// we know incoming connections to which endpoint. (Want to avoid
        /// asynchronous sockets + locking as it gets dicey).
        /// </summary>
        private Dictionary<int, Socket> UpdateListeners()
        {
            // Binds one IPv4 TCP listening socket per recorded endpoint. A failed bind is logged
            // and left out of the result, but the endpoint stays in _endPoints, so it is tried
            // again at the next rebuild.
            lock (_lock)
            {
                var retval = new Dictionary<int, Socket>();

                int backlog = 20;

                //  Create a listener socket for each endpoint we're supposed to listen to
                foreach (var endpoint in _endPoints)
                {
                    // InterNetwork is IPv4, so binding an IPv6 endpoint throws and is logged in
                    // the catch below.
                    Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        sock.Bind(endpoint.Value);
                        // 20 is the backlog hint passed to Listen for connections waiting between
                        // accepts.
                        sock.Listen(backlog);

                        retval.Add(endpoint.Key, sock);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(EventCatagory.Exceptions, String.Format("TcpIpListener Socket binding failed  with endpoint {0}:{1}, end point removed from listener",
                            endpoint.Value.Address, endpoint.Value.Port), e);
                    }
                }

                // The flag is set and cleared under the same lock, so no endpoint change can land
                // between building the sockets and clearing the flag.
                _listenerUpdateRequired = false;

                return retval;
            }
        }

        /// <summary>
        /// Event ID for the shared logger that Instance creates.
        /// </summary>
        private static int _loggerEventID = 1001;
    }
}
