/*
 * Lets a transport publish text messages to subscribers through one event.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class MessageEvent
    {
        #region Delegates

        public delegate void MessageDelegate(object sender, string message);
        #endregion Delegates

        #region Events

        public event MessageDelegate MessageUpdate;
        #endregion Events

        #region Methods

        public void BroadcastMessageUpdate(string message)
        {
            // Reading the event once into a local means the null check and the call see the same
            // handler list. With no subscribers nothing happens.
            var handler = MessageUpdate;
            handler?.Invoke(this, message);
        }

        #endregion Methods
    }
}
