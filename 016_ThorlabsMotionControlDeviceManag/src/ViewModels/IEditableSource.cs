/*
 * Lets settings view models mark a source as modified and set their busy state on it.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public interface IEditableSource
    {
        void MarkAsModified();
        void SetBusyState(SettingsBaseViewModel vm, bool state);
    }
}
