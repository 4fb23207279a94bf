/*
 * The kinds of event-log filter, reported by IEventLogDisplayFilter through Mode.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public enum EventLogFilterTypes
    {
        None,
        Equals,
        Between,
        In,
        Contains,
        Device
    }
}
