/*
 * Shows the about box through an interface that view models can call.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.FactoryInterfaces
{
    public interface IAboutBoxFactory
    {
        void ShowAboutBox();
    }
}
