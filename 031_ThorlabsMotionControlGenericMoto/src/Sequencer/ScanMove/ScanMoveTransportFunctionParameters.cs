/*
 * Parameter type for scan-move transport steps that carries no values of its own. Verify uses its
 * type, together with the device's types, to accept or reject a step.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public class ScanMoveTransportFunctionParameters : FunctionParameters, IFunctionParameters
    {
        /// <summary>
        /// The source argument is never read, because the class holds no state to copy. Clone
        /// therefore gives an equivalent empty instance.
        /// </summary>
        public ScanMoveTransportFunctionParameters(ScanMoveTransportFunctionParameters functionActor)
            : base()
        {

        }

        public ScanMoveTransportFunctionParameters()
            : base()
        {
        }

        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            // All three checks must hold: the parameters are of this type, the device implements
            // IScanMoveTransport, and the device derives from GenericAdvancedMotorCLI. A null
            // argument fails the is test, so it gives false.
            if (functionParameters is ScanMoveTransportFunctionParameters && device is IScanMoveTransport && device is GenericAdvancedMotorCLI)               
            {
                return true;
            }
            return false;
        }

        public override FunctionParameters Clone()
        {
            return new ScanMoveTransportFunctionParameters(this);
        }
    }
}
