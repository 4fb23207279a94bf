namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Minimal view-model marking.
    /// </summary>
    public interface ISequenceViewModel
    {
        /// <summary>
        /// Marks as modified.
        /// </summary>
        void MarkAsModified();
    }
}
