/*
 * Owner contract with a single parameterless notification, SelectionUpdated.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public interface ISelectableItemOwner
    {
        void SelectionUpdated();
    }
}
