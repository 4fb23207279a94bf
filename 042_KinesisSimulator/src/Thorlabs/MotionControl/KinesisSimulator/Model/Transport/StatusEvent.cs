/*
 * Lets a pipe publish status changes, each carrying an optional status and a message type, to
 * subscribers.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class StatusEvent
    {
        #region Delegates

        public delegate void StatusChangeDelegate(object sender, StatusType? status, MessageType type);
        #endregion Delegates

        #region Events

        public event StatusChangeDelegate StatusUpdate;
        #endregion Events

        #region Methods

        /// <summary>
        /// Type defaults to Status, and a null status is passed through unchanged. With no
        /// subscribers the call does nothing.
        /// </summary>
        public void BroadcastStatusUpdate(StatusType? status, MessageType type = MessageType.Status)
        {
            var handler = StatusUpdate;
            handler?.Invoke(this, status, type);
        }

        #endregion Methods
    }
}
