namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Tree depth of a sequence element, from the whole sequence down to one function.
    /// </summary>
    public enum LevelTypes
    {
        Sequence,
        Event,
        Device,
        Function
    }

    /// <summary>
    /// What kind of sequence edit happened.
    /// </summary>
    public enum SequenceUpdateType
    {
        Parameter,
        Event,
        Device
    }

    /// <summary>
    /// Interface for the element owner object (normally SequenceViewModel)
    /// </summary>
    public interface ISequenceElementOwner
    {
        /// <summary>
        /// The collection at the stated level has changed.
        /// </summary>
        /// <param name="level">The level.</param>
        void ChildCollectionChanged(LevelTypes level);

        /// <summary>
        /// Mark the sequence list as having been modified.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="modifiedType">Type of the modified.</param>
        void MarkAsModified(SequenceElementBaseViewModel origin, SequenceElementBaseViewModel.ModifiedType modifiedType);

        /// <summary>
        /// Collapses the children of the specified level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="searchUpwards">if set to <c>true</c> [search upwards].</param>
        /// <param name="collapseSelectedLevel">if set to <c>true</c> [collapse selected level].</param>
        void CollapseChildren(LevelTypes level, bool searchUpwards, bool collapseSelectedLevel);

        /// <summary>
        /// Selects the item; topLevel picks the top-level tree.
        /// </summary>
        void SelectItem(bool topLevel);

        /// <summary>
        /// Sets the master index, in the top-level tree when topLevel is true.
        /// </summary>
        void SetMasterIndex(int index, bool topLevel);
    }
}
