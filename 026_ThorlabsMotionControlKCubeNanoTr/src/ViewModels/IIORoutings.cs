/*
 * Exposes the current signal input and output routings, plus an event raised through
 * HighVoltageIOSettings2ViewModel's delegate type.
 */
using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KIOSettings;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public interface IIORoutings
    {
        SignalInputRoutings SignalInputRouting { get; }
        SignalOutputRoutings SignalOutputRouting { get; }
        event HighVoltageIOSettings2ViewModel.RoutingsChangedDelegate RoutingsChanged;
    }
}
