/*
 * Declares pipe-server state and how an ITransportOwner callback is registered for each int id.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public interface IPipeServerMethods
    {
        bool IsRunning { get; }
        void RegisterCallback(int id, ITransportOwner listener);
        bool IsRegistered(int id);
    }
}
