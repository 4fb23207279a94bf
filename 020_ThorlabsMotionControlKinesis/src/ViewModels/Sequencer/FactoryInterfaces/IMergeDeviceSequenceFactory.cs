/*
 * Supplies the MergeConfictResult that MergeEvent asks for when two device sequences share a name,
 * and adds a separate Reset call.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

    public interface IMergeDeviceSequenceFactory
    {
        MergeConfictResult ResolveMergeIssues(DeviceSequenceXML first, DeviceSequenceXML second);

        void Reset();
    }
}
