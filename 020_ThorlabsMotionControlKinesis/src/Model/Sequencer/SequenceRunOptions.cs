/*
 * Abstract base for run settings: each subclass carries a RepeatRunOptions, created with defaults
 * here, and decides per device whether that device takes part in a run.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public abstract class SequenceRunOptions
    {
        protected SequenceRunOptions()
        {
            RepeatOptions = new RepeatRunOptions();
        }

        public RepeatRunOptions RepeatOptions { get; set; }

        public abstract bool CustomOptions { get; }

        public abstract SequenceRunOptions Clone();

        public abstract bool IsDeviceEnabled(DeviceDefinition device);
        public abstract Dictionary<string, object> GetLoggingDetails();
    }
}
