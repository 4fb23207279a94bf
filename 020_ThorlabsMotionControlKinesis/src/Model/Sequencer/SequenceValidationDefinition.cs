/*
 * Pairs a running flag, which is fixed at construction, with a replaceable device list that starts
 * empty.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceValidationDefinition
    {
        public SequenceValidationDefinition(bool isRunning)
        {
            IsRunning = isRunning;
            Devices = new List<DeviceDefinition>();
        }

        public bool IsRunning { get; private set; }
        public List<DeviceDefinition> Devices { get; set; }
    }
}
