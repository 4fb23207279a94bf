/*
 * Holds the settings for a partial run: which devices take part and which range of steps runs, on
 * top of the inherited repeat settings. UpdateDeviceList and UpdateSequenceSteps rebuild that
 * state from fresh input and keep earlier choices where they still fit. LastStep reads the highest
 * step key when it has not been set.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    /// <summary>
    /// Pairs the user's run choice with whether the device itself is available.
    /// </summary>
    public class CustomRunDeviceItem : ObservableObject
    {
        public CustomRunDeviceItem(bool isRunEnabled, bool isDeviceEnabled)
        {
            IsRunEnabled = isRunEnabled;
            IsDeviceEnabled = isDeviceEnabled;
        }

        public bool IsRunEnabled { get; set; }
        public bool IsDeviceEnabled { get; set; }
    }

    public class CustomRunOptions : SequenceRunOptions
    {
        /// <summary>
        /// Null means no value has been chosen yet. The getters and UpdateSequenceSteps tell this
        /// apart from an explicit value.
        /// </summary>
        private int? _firstStep;
        private int? _lastStep;

        public CustomRunOptions()
        {
            Devices = new Dictionary<DeviceDefinition, CustomRunDeviceItem>();
            SequenceSteps = new SortedDictionary<int, string>();
        }

        /// <summary>
        /// Reached only through Clone. The copy holds the source's RepeatOptions instance itself,
        /// so repeat changes made through either object show in both, and its device map starts
        /// empty.
        /// </summary>
        private CustomRunOptions(CustomRunOptions runOptions)
        {
            Devices = new Dictionary<DeviceDefinition, CustomRunDeviceItem>();
            RepeatOptions = runOptions.RepeatOptions;
        }

        public override bool CustomOptions
        {
            get { return true; }
        }

        public override SequenceRunOptions Clone()
        {
            return new CustomRunOptions(this);
        }

        public void UpdateDeviceList(Dictionary<DeviceDefinition, bool> devices)
        {
            // A device stays run-enabled only if it is available and the user had not switched it
            // off before; devices missing from the input are dropped. Example: previous {A: off}
            // and input {A: true, B: true, C: false} give A off, B on, C off.
            var result = devices.ToDictionary(device => device.Key,
                device =>
                    new CustomRunDeviceItem((!Devices.ContainsKey(device.Key) || Devices[device.Key].IsRunEnabled) && device.Value,
                        device.Value));
            Devices = result;
        }

        public void UpdateSequenceSteps(Dictionary<int, string> steps)
        {
            SequenceSteps = new SortedDictionary<int, string>(steps);
            // The final step is always relabelled "End", and an empty input yields a single step 0
            // named "End".
            if (SequenceSteps.Count == 0)
            {
                SequenceSteps[0] = "End";
            }
            else
            {
                SequenceSteps[SequenceSteps.Keys.Last()] = "End";
            }
            if (!_firstStep.HasValue)
            {
                _firstStep = 0;
            }
            // Clamps the last step. For example, with keys 0..4, a stored last step of 7, or one
            // below the first step, is reset to 4.
            if (!_lastStep.HasValue || _lastStep.Value < _firstStep.Value || _lastStep.Value > SequenceSteps.Keys.Last())
            {
                _lastStep = SequenceSteps.Keys.Last();
            }
        }

        public Dictionary<DeviceDefinition, CustomRunDeviceItem> Devices { get; private set; }

        public SortedDictionary<int, string> SequenceSteps { get; private set; }

        public override bool IsDeviceEnabled(DeviceDefinition device)
        {
            if (Devices == null)
            {
                return false;
            }

            return Devices.ContainsKey(device) && Devices[device].IsRunEnabled;
        }

        public int FirstStep
        {
            get { return _firstStep.GetValueOrDefault(0); }
            set { _firstStep = value; }
        }

        public int LastStep
        {
            get { return _lastStep.GetValueOrDefault(SequenceSteps.Keys.Last()); }
            set { _lastStep = value; }
        }

        public override Dictionary<string, object> GetLoggingDetails()
        {
            return RepeatOptions.GetLoggingDetails();
        }
    }
}
