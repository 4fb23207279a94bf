/*
 * Copies native motor status structures into managed status objects. The base constructor copies
 * the status bits and builds the position info from the same pointer. The DC variant chains to it
 * through a pointer cast and then adds its velocity; the simple variant adds nothing.
 */
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public abstract partial class StatusBase
    {
        protected unsafe StatusBase(MotorStatusStruct* status)
        {
            _status = status->StatusBits;
            _positionInfo = new PositionInfoStruct(status);
        }
    }

    public partial class PositionInfoStruct
    {
        internal unsafe PositionInfoStruct(MotorStatusStruct* status)
        {
            // The native flags are integers, and any nonzero value counts as true.
            _isExtended = status->IsExtended != 0;
            _isCalibrated = status->IsCalibrated != 0;
            _devicePosition = status->DevicePosition;
            _position = status->Position;
            _continuousRotationPosition = status->ContinuousRotationPosition;
        }
    }
}

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public partial class DCStatus
    {
        /// <summary>
        /// The base constructor reads the shared fields through this pointer cast to the base
        /// structure type. Only the velocity is read from the DC-specific structure.
        /// </summary>
        public unsafe DCStatus(DCStatusStruct* status)
            : base((MotorStatusStruct*)status)
        {
            _velocity = status->Velocity;
        }
    }
}

namespace Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor
{
    public partial class SimpleStatus
    {
        public unsafe SimpleStatus(MotorStatusStruct* status)
            : base(status)
        {
        }
    }
}
