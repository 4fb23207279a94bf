/*
 * Shows the run-options box for a sequence view model and returns a boolean.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    public interface IStartRunFactory
    {
        bool ShowStartRunBox(SequenceRunOptionsViewModel viewModel);
    }
}
