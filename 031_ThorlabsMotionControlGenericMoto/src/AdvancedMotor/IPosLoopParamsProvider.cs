/*
 * Reads and writes position loop parameters selected by a byte index, with a request call separate
 * from the get; SetPosLoopParams itself takes no index argument.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IPosLoopParamsProvider
    {
        void RequestPosLoopParams(byte index);

        PositionLoopParameters GetPosLoopParams(byte index);

        void SetPosLoopParams(PositionLoopParameters posLoopParameters);
    }
}
