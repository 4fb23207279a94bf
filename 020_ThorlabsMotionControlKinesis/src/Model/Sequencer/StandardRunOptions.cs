/*
 * Settings for a full run: every device takes part, no custom options apply, and only the repeat
 * settings are logged. Clone returns a new object that shares the original's RepeatRunOptions
 * instance.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class StandardRunOptions : SequenceRunOptions
    {
        public StandardRunOptions()
        {
        }

        private StandardRunOptions(StandardRunOptions runOptions)
        {
            RepeatOptions = runOptions.RepeatOptions;
        }

        public override bool CustomOptions
        {
            get { return false; }
        }

        public override SequenceRunOptions Clone()
        {
            return new StandardRunOptions(this);
        }

        public override bool IsDeviceEnabled(DeviceDefinition device)
        {
            return true;
        }

        public override Dictionary<string, object> GetLoggingDetails()
        {
            return RepeatOptions.GetLoggingDetails();
        }
    }
}
