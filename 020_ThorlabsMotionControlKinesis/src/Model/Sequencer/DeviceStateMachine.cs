/*
 * Exposes the public controls for one device's sequence run. Initialize puts the inherited machine
 * into its idle state. Start, Stop, Pause and Resume each post a single message to the machine's
 * queue instead of acting directly, so the inherited states decide what each request does.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class DeviceStateMachine : DeviceStateMachineInt
    {
        public DeviceStateMachine(string serialNo, string machineName, IGenericDeviceCLI device) : base(serialNo, machineName, device)
        {
        }

        public DeviceStateMachine(string serialNo, string machineName, IGenericCoreDeviceCLI device) : base(serialNo, machineName, device)
        {
        }

        public void Initialize(SequenceLogger sequenceLogger)
        {
            base.Initialize(sequenceLogger);
        }

        public void Start(DeviceSequenceTree tree)
        {
            AddMessage(new StartCommand(tree));
        }

        /// <summary>
        /// Stop posts StopRequest rather than Stop, so a device command that is still running can
        /// be stopped first.
        /// </summary>
        public void Stop()
        {
            AddMessage(new ActionCommand(DeviceCommand.StopRequest));
        }

        public void Pause()
        {
            AddMessage(new ActionCommand(DeviceCommand.Pause));
        }

        public void Resume()
        {
            AddMessage(new ActionCommand(DeviceCommand.Resume));
        }
    }
}
