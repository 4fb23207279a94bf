/*
 * Holds a single UpdateResult callback that an owner implements for sequence repair.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public interface IRepairSequenceOwner
    {
        void UpdateResult();
    }
}
