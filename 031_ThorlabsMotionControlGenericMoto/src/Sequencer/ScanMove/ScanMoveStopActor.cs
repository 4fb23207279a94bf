/*
 * Sequencer step that stops a scan move. The base class validates the device, logs "Stop Scan
 * Move" and calls InvokeTransportCommand, which here calls StopScanMove. Invoke returns false for
 * an unsupported device or a DeviceException, and true otherwise.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public class ScanMoveStopActor : ScanMoveTransportActor
    {
        public override string LongDescription
        {
            get { return "This function will stop the scan move."; }
        }
        
        public ScanMoveStopActor(IGenericDeviceCLI device) : base(device, "Stop scan movement.") { }

        protected override void InvokeTransportCommand(IScanMoveTransport scanMoveMotor)
        {
            scanMoveMotor.StopScanMove();
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            return InvokeInternal(@params, sequenceLogger, @"Stop Scan Move");
        }
    }
}
