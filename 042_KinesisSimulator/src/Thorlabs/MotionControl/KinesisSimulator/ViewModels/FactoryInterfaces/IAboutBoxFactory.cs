/*
 * Declares a factory whose only job is showing the about box.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces
{
    public interface IAboutBoxFactory
    {
        void ShowAboutBox();
    }
}
