/*
 * Defines what a PID tuner needs from a motor: a base interface plus two variants for position
 * loop parameters. IPIDTunerContent reads one parameter set, while IIndexedPIDTunerContent reads a
 * set chosen by a byte index. Both write with the same signature. StoreOriginalVelocity and
 * ResetOriginalVelocity form a pair that brackets a tuner's own speed changes.
 */
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorUI.Models
{
    /// <summary>
    /// What the PID tuner needs from a motor: enable, move, stop and the velocity to restore.
    /// </summary>
    public interface IPIDTunerContentBase
    {
        bool IsEnabled { get; }
        bool EnableDevice();
        void Stop(int timeout);
        decimal CurrentPosition();
        void MoveTo(decimal position, int timeout);
        AdvancedMotorLimits MotorLimits();
        VelocityParameters GetVelocityParams();
        void SetVelocityParams(VelocityParameters velocityParameters);
        void StoreOriginalVelocity();
        void ResetOriginalVelocity();
    }

    public interface IPIDTunerContent : IPIDTunerContentBase
    {
        PositionLoopParameters GetPosLoopParams();
        void SetPosLoopParams(PositionLoopParameters positionLoopParameters);
    }

    public interface IIndexedPIDTunerContent : IPIDTunerContentBase
    {
        /// <summary>
        /// The index selects which set is read. The setter takes no index, so which set it writes
        /// is left to the implementation.
        /// </summary>
        PositionLoopParameters GetPosLoopParams(byte index);
        void SetPosLoopParams(PositionLoopParameters positionLoopParameters);
    }
}
