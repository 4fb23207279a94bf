/*
 * Stores how many times a sequence run repeats and whether the total cycle count resets. The
 * defaults are one repeat, no repeating and reset on. Set overwrites this instance's values in
 * place, Clone makes a separate instance, and GetLoggingDetails exposes the four values under
 * fixed keys.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class RepeatRunOptions
    {
        public RepeatRunOptions()
        {
            RepeatCount = 1;
            RepeatRun = false;
            RepeatContinuously = false;
            ResetTotalCycleCount = true;
        }

        public void Set(RepeatRunOptions options)
        {
            RepeatContinuously = options.RepeatContinuously;
            RepeatCount = options.RepeatCount;
            RepeatRun = options.RepeatRun;
            ResetTotalCycleCount = options.ResetTotalCycleCount;
        }

        public RepeatRunOptions Clone()
        {
            return new RepeatRunOptions
            {
                RepeatContinuously = RepeatContinuously,
                RepeatCount = RepeatCount,
                RepeatRun = RepeatRun,
                ResetTotalCycleCount = ResetTotalCycleCount
            };
        }

        public int RepeatCount { get; set; }

        public bool RepeatContinuously { get; set; }
        
        public bool RepeatRun { get; set; }

        public bool ResetTotalCycleCount { get; set; }

        /// <summary>
        /// The key "ContinuousRepeat" differs from the property name RepeatContinuously, so readers
        /// of the log must match the key as written here.
        /// </summary>
        public Dictionary<string, object> GetLoggingDetails()
        {
            return new Dictionary<string, object>
            {
                {"RepeatRun", RepeatRun},
                {"ContinuousRepeat", RepeatContinuously},
                {"RepeatCount", RepeatCount},
                {"ResetTotalCycleCount", ResetTotalCycleCount}
            };
        }
    }
}
