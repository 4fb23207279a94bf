/*
 * Defines the connection statuses, message kinds and running states that pipe status updates use.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public enum StatusType
    {
        Disconnected,
        WaitingForConnection,
        ConnectedForRead,
        ConnectedForWrite
    }

    public enum MessageType
    {
        Status,
        Error
    }

    internal enum RunningStates
    {
        Stopped,
        Initializing,
        Running
    }
}
