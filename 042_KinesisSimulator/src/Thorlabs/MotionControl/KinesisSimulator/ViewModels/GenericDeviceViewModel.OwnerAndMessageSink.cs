/*
 * Declares an empty partial owner interface and a sink for messages and status updates from both
 * the pipe server and the pipe client.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public partial interface IGenericDeviceViewModelOwner
    {
    }

    public interface IPipeServerMessageSink
    {
        void PipeServerOnPipeMessageReceived(object sender, string str);
        void PipeClientOnPipeMessageReceived(object sender, string str);
        /// <summary>
        /// Status is nullable, so an update can arrive without any StatusType value.
        /// </summary>
        void PipeClientOnPipeUpdate(object sender, StatusType? status, MessageType message);
        void PipeServerOnPipeUpdate(object sender, StatusType? status, MessageType message);
    }
}
