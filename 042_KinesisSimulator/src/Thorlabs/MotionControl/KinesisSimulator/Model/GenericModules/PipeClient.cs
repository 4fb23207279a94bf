using System;
using System.IO.Pipes;
using System.Text;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Write-only named pipe client that sends Unicode-encoded text to a local server process.
    /// </summary>
    public class PipeClient : PipeBase
    {
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // If there is managed resources release them.
                if (_pipeClient != null)
                {
                    //Release Managed Resources
                    this.ClosePipe();
                }

                // Note disposing has been done.
                disposed = true;

                // If disposing equals true, then suppress finialize
                if (disposing) GC.SuppressFinalize(this);
            }
        }


        /// <summary>
        /// Initializes an instance of the Named Pipe Client.
        /// </summary>
        /// <param name="pipeId">The unique ID for this pipe server.</param>
        public PipeClient(int pipeId) : base(pipeId) { }

        private NamedPipeClientStream _pipeClient = null;
        private bool disposed = false;

        /// <summary>
        /// Static, so OpenPipe, ClosePipe and SendToPipe are serialized across every PipeClient
        /// instance, not just this one.
        /// </summary>
        private static readonly object _lockObject = new object();


        /// <summary>
        /// Indicates whether this client is connected to a server.
        /// </summary>
        public override bool IsRunning
        {
            get { 
                return ((_pipeClient != null) && _pipeClient.IsConnected); 
            }
        }
        /// <summary>
        /// Opens a connection to a named pipe.
        /// </summary>
        /// <param name="name">The name of the pipe to connect to. This should exactly match the pipe server name.</param>
        /// <returns>True if successful.</returns>
        public bool OpenPipe(string name)
        {
            lock (_lockObject)
            {
                // One connection per instance; a second open is refused until ClosePipe clears the
                // stream.
                if (_pipeClient != null)
                    return false;

                try
                {
                    _pipeName = name;

                    LogStatusUpdate(Tools.Logging.EventCatagory.PipeComms, "Connecting to pipe", null, true);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    // "." is the local machine; the pipe is opened for output only.
                    _pipeClient = new NamedPipeClientStream(".", name, PipeDirection.Out);
                    // Waits at most 1000 ms for the server before throwing TimeoutException.
                    _pipeClient.Connect(1000);
                    if (_pipeClient.IsConnected)
                    {
                        LogStatusUpdate(Tools.Logging.EventCatagory.PipeComms, "Pipe connected");
                        BroadcastStatusUpdate(PipeStatus.ConnectedForWrite, PipeMessage.Status);
                    }
                    else
                    {
                        LogStatusUpdate(Tools.Logging.EventCatagory.Errors, "Pipe connection failed");
                        BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    }
                }
                catch (System.TimeoutException tte)
                {
                    LogError(Tools.Logging.EventCatagory.Errors, "Pipe connection failed", tte);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    _pipeClient.Dispose();
                    _pipeClient = null;
                    return false;
                }
                catch (Exception e)
                {
                    LogError(Tools.Logging.EventCatagory.Errors, "Pipe connection failed", e);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Closes a connection to a named pipe.
        /// </summary>
        /// <returns>True if successful.</returns>
        public bool ClosePipe()
        {
            lock (_lockObject)
            {
                if (_pipeClient == null)
                    return false;

                try
                {
                    if (_pipeClient.IsConnected)
                        _pipeClient.Close();
                    LogStatusUpdate(Tools.Logging.EventCatagory.PipeComms, "Pipe connection closed");
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Status);
                    // The stream is disposed and cleared even when it was not connected, so
                    // OpenPipe can be called again.
                    _pipeClient.Dispose();
                    _pipeClient = null;
                }
                catch (Exception e)
                {
                    LogError(Tools.Logging.EventCatagory.Errors, "Pipe connection closed", e);
                    BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                    _pipeClient = null;
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Send an array of bytes to pipe server.
        /// </summary>
        /// <param name="byteArray">The bytes to transmit.</param>
        /// <returns>True if successful</returns>
        public bool SendToPipe(byte[] byteArray)
        {
            // The bytes are first turned into text, then sent Unicode-encoded like any string.
            return SendToPipe(BytesToString(byteArray));
        }

        /// <summary>
        /// Send a string to the pipe server.
        /// </summary>
        /// <param name="text">The text to transmit.</param>
        /// <returns>True if successful.</returns>
        public bool SendToPipe(string text)
        {
            lock (_lockObject)
            {
                if (_pipeClient == null)
                    return false;

                try
                {
                    if (!_pipeClient.IsConnected)
                    {
                        LogStatusUpdate(Tools.Logging.EventCatagory.PipeComms, "Pipe not available", null, true);
                        BroadcastStatusUpdate(PipeStatus.Disconnected, PipeMessage.Error);
                        return false;
                    }

                    // Encoding.Unicode is UTF-16 little-endian, two bytes per character, so "AB"
                    // is written as 4 bytes; the server must decode it the same way.
                    byte[] messageBuffer = Encoding.Unicode.GetBytes(text);
                    _pipeClient.Write(messageBuffer, 0, messageBuffer.Length);

                    BroadcastMessageUpdate(text);

                    LogStatusUpdate(Tools.Logging.EventCatagory.PipeCommsDetail, text);
                }
                catch (Exception e)
                {
                    LogError(Tools.Logging.EventCatagory.Errors, "Error Writing Message", e);
                    BroadcastStatusUpdate(PipeStatus.ConnectedForWrite, PipeMessage.Error);
                    return false;
                }
                return true;
            }
        }

        
    }
}
