/*
 * Abstract base for transports that stores a read-only id and a logger tagged with that id.
 * Subclasses supply connection setup, sending, closing and connection state.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public abstract class TransportBase : ITransport
    {
        #region Fields

        private int _id;
        protected Logger _logger;
        public bool _disposed;
        #endregion Fields

        #region Properties

        public int ID
        {
            get { return _id; }
        }
        #endregion Properties

        #region Constructors

        public TransportBase(int id)
        {
            _id = id;
            // The logger gets the same id, so a transport's log entries carry a "$"-prefixed tag
            // when the id is below 10000000.
            _logger = new Logger(id, true);
        }

        #endregion Constructors

        #region Methods

        public abstract void InitiateComms(ITransportOwner listener);

        public abstract bool SendMessage(byte[] byteArray);

        public abstract void CloseComms();
        public abstract bool IsConnected { get; }

        #endregion Methods
    }
}
