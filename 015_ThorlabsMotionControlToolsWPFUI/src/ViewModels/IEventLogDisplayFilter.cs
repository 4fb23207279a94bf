/*
 * A filter tests each EventLogItemIndex and exposes its EventLogFilterTypes mode.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public interface IEventLogDisplayFilter
    {
        bool Filter(EventLogItemIndex value);
        EventLogFilterTypes Mode { get; }
    }
}
