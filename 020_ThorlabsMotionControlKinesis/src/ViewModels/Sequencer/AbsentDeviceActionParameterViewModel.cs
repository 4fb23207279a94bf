/*
 * Wraps one name/value pair from a stored sequence action so a view can bind to its Name and Value
 * as read-only properties.
 */
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class AbsentDeviceActionParameterViewModel : ObservableObject
    {
        private NameValuePair<object> _parameter;
        public AbsentDeviceActionParameterViewModel(NameValuePair<object> parameter)
        {
            _parameter = parameter;
        }

        public string Name => _parameter.Name;

        public object Value => _parameter.Value;

    }
}
