/*
 * Exposes the sequence, overview and selected tree element of a top-level item, with methods that
 * set the selection and report when it changes.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public interface ITopLevelSequeneceItem
    {
        SequenceViewModel SequenceViewModel { get; }

        SequenceElementViewModel SelectedTreeItem { get; }

        SequenceOverviewViewModel OverviewViewModel { get; }

        void SetSelectedTreeItem(SequenceElementViewModel selectedTreeItem);

        void SelectedItemChanged(SequenceElementViewModel selectedItemViewModel);
    }
}
