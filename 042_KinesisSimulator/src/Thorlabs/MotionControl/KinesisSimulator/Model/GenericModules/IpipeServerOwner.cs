/*
 * Receives incoming pipe text together with the sender object, and exposes an integer ID.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public interface IPipeServerOwner
    {
        int ID { get; }
        void ProcessMessage(object sender, string str);
    }
}
