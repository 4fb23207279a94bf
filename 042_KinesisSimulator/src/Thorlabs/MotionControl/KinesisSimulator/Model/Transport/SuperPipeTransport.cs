
/*
 * Adapts the shared pipe pair to a single channel: incoming messages reach the owner through a
 * registration in SuperPipeServer under this transport's ID, and outgoing bytes go through
 * SuperPipeClient tagged with the same ID. The constructor reads both Instance properties, so it
 * throws unless both have been constructed. IsConnected means only that the ID is registered, not
 * that the client pipe is open.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class SuperPipeTransport : TransportBase
    {
        #region Fields

        /// <summary>
        /// The pipe client instance.
        /// </summary>
        private readonly IPipeClientMethods _pipeClient;

        /// <summary>
        /// The pipe server instance.
        /// </summary>
        private readonly IPipeServerMethods _pipeServer;

        /// <summary>
        /// The lock object.
        /// </summary>
        private object _lockObject = new object();

        #endregion

        #region Constructors

        public SuperPipeTransport(int id) :base(id)
        {
            _pipeClient = SuperPipeClient.Instance;
            _pipeServer = SuperPipeServer.Instance;
        }

        public override void InitiateComms(ITransportOwner listener)
        {
            _pipeServer.RegisterCallback(ID, listener);
        }

        #endregion

        public override bool IsConnected
        {
            get { return _pipeServer != null && _pipeClient != null && _pipeServer.IsRegistered(ID); }
        }

        public override bool SendMessage(byte[] byteArray)
        {
            lock (_lockObject)
            {
                if (!IsConnected)
                {
                    return false;
                }
                    
                return _pipeClient.SendToPipe(ID, byteArray);
            }
        }

        public override void CloseComms()
        {
            // Passing null unregisters the ID, which also makes IsConnected false.
            _pipeServer.RegisterCallback(ID, null);
        }
    }
}
