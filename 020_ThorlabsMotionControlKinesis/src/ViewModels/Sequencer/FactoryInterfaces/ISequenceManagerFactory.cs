namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    using SequenceManager;

    /// <summary>
    /// Opens the Sequence Manager; the mask limits which of its functions are offered and defaults
    /// to all of them.
    /// </summary>
    public interface ISequenceManagerFactory
    {
        /// <summary>
        /// Shows the Sequence Manager with for the supplied collection.
        /// </summary>
        /// <param name="sequenceCollection">The sequence collection.</param>
        /// <param name="functionMask">The function mask.</param>
        void Show(SequenceCollectionViewModel sequenceCollection, SequenceManagerViewModel.FunctionMask functionMask = SequenceManagerViewModel.FunctionMask.AllFunctions);
    }
}
