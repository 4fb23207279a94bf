/*
 * Two short-backed direction settings; an unset value reads as Normal.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public enum DirectionSenses : short
    {
        Normal = 0x0000,
        Backwards = 0x0001
    };
}
