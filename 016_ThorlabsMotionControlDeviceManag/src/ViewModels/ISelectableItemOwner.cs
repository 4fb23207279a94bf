/*
 * A single callback through which an owner hears of selection updates.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public interface ISelectableItemOwner
    {
        void SelectionUpdated();
    }
}
