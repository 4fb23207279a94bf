/*
 * Receives pipe server and pipe client events: text messages, and status updates that carry a
 * nullable StatusType together with a MessageType. Each callback receives the sending object, and
 * the server and client events use separate methods.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    using System;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

    public interface IPipeServerMessageSink
    {
        void PipeServerOnPipeMessageReceived(object sender, String str);
        void PipeClientOnPipeMessageReceived(object sender, String str);
        /// <summary>
        /// The status may be null, so implementations must handle updates that carry only a message
        /// type.
        /// </summary>
        void PipeClientOnPipeUpdate(Object sender, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.StatusType? status, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.MessageType message);
        void PipeServerOnPipeUpdate(Object sender, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.StatusType? status, Thorlabs.MotionControl.KinesisSimulator.Model.Transport.MessageType message);
    }
}
