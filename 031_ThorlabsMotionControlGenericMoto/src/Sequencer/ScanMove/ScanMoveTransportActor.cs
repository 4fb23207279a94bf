/*
 * Abstract base for sequencer steps that send one scan-move transport command to a device.
 * Subclasses supply the command through InvokeTransportCommand and call InvokeInternal.
 * InvokeInternal checks the device, logs the step, runs the command and turns the outcome into a
 * bool.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public abstract class ScanMoveTransportActor : FunctionActor
    {
        public enum TransportAction
        {
            Start,
            Stop,
            Pause
        }

        protected abstract void InvokeTransportCommand(IScanMoveTransport scanMoveMotor);

        public ScanMoveTransportActor(IGenericDeviceCLI device, string description) : base(device, description, FunctionActorTypes.DeviceCmd) { }

        /// <summary>
        /// Parameter creation and verification are shared by every subclass, so a step is accepted
        /// only under the conditions in ScanMoveTransportFunctionParameters.Verify.
        /// </summary>
        public override FunctionParameters CreateParameter()
        {
            return new ScanMoveTransportFunctionParameters();
        }

        public override bool VerifyParameters(DeviceManagerCLI.FunctionActors.FunctionParameters @params)
        {
            return ScanMoveTransportFunctionParameters.Verify(@params, _device);
        }

        /// <summary>
        /// Returns true only when the device implements IScanMoveTransport and the command
        /// completes. A DeviceException is logged against the device and gives false. An
        /// unsupported device records diagnostic 1040 and gives false without any sequence log
        /// entry. Exception types other than DeviceException are not caught here.
        /// </summary>
        protected virtual bool InvokeInternal(FunctionParameters @params, ISequenceLogger sequenceLogger, string logStartMessage)
        {
            // Check if this is a Scan Move that supports motion start/stop/pause through the transport interface
            IGenericDeviceCLI device = _device;
            var scanMoveMotor = device as IScanMoveTransport;
            if (scanMoveMotor != null)
            {
                sequenceLogger.LogDeviceEntry(device.DeviceID, logStartMessage, null);
                try
                {
                    InvokeTransportCommand(scanMoveMotor);
                    return true;
                }
                catch (DeviceException ex)
                {
                    const string description = @"Sequence Error";
                    sequenceLogger.LogError(_device.DeviceID, description, ex);
                    return false;
                }
            }

            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }
    }
}
