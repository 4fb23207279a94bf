/*
 * Reports whether the pipe server runs and maps numeric ids to message listeners.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public interface IPipeServerMethods
    {
        bool IsRunning { get; }      
        void RegisterCallback(int id, IPipeServerOwner listener);
        bool IsRegistered(int id);
    }
}
