namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Owner that can correct a device stage.
    /// </summary>
    public interface ISequenceDeviceOwner
    {
        /// <summary>
        /// Fixes the device stage.
        /// </summary>
        /// <param name="sequenceDevice">The sequence device.</param>
        void FixDeviceStage(SequenceDeviceViewModel sequenceDevice);
    }
}
