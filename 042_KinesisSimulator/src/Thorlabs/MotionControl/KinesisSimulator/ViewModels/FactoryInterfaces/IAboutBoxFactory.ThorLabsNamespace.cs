/*
 * Declares one operation that displays the application's about box.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces
{
    public interface IAboutBoxFactory
    {
        void ShowAboutBox();
    }
}
