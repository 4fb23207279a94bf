/*
 * Wraps sequence XML model objects for display in WPF lists: DeviceActionXMLViewModel exposes an
 * action's function name and NameValuePairViewModel exposes one parameter's name and text value,
 * both as read-only views over the wrapped source.
 */
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class DeviceActionXMLViewModel:ObservableObject
    {
        readonly DeviceActionXML _source;

        public DeviceActionXMLViewModel(DeviceActionXML source)
        {
            _source = source;
        }

        public string Name
        {
            get
            { return _source.FunctionName; }
        }

    }

    public class NameValuePairViewModel : ObservableObject
    {
        readonly NameValuePair<object> _source;

        public NameValuePairViewModel(NameValuePair<object> source)
        {
            _source = source;
        }

        public string Name
        {
            get
            { return _source.Name; }
        }

        /// <summary>
        /// The stored object is converted with ToString on each read, so the wrapped pair's Value
        /// must not be null.
        /// </summary>
        public string Value
        {
            get
            { return _source.Value.ToString(); }
        }
    }
}
