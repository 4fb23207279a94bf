/*
 * Sequencer step that starts a scan move. The base class checks the device, logs "Start Scan Move"
 * and calls InvokeTransportCommand, which here calls StartScanMove. Invoke returns true on success
 * and false for an unsupported device or a DeviceException.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public class ScanMoveStartActor : ScanMoveTransportActor
    {
        public override string LongDescription
        {
            get { return "This function will start the scan move."; }
        }

        public ScanMoveStartActor(IGenericDeviceCLI device) : base(device, "Start scan movement.") { }

        protected override void InvokeTransportCommand(IScanMoveTransport scanMoveMotor)
        {
            scanMoveMotor.StartScanMove();
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            return InvokeInternal(@params, sequenceLogger, @"Start Scan Move");
        }
    }
}
