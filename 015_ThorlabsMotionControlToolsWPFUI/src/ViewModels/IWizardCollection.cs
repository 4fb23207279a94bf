/*
 * Wizard navigation contract: flags for back, cancel, finish and next, the current page index, and
 * bool-returning moves by page name or by action.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public interface IWizardCollection
    {
        bool IsBackAllowed { get; }
        bool IsCancelAllowed { get; }
        bool IsFinishAllowed { get; }
        bool IsNextAllowed { get; }

        bool MoveTo(string name);

        int PageIndex { get; }

        bool PerformAction(WizardCollectionViewModel.Actions requiredAction);
    }
}
