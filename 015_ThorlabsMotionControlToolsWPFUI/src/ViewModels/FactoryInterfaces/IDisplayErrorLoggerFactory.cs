/*
 * Displays a CommonEventLogDisplayViewModel. The title is optional and defaults to null.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces
{
    public interface IDisplayErrorLoggerFactory
    {
        void DisplayErrorLogger(CommonEventLogDisplayViewModel viewModel, string title = null);
    }
}
