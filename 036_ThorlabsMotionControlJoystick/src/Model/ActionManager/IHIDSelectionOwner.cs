namespace Thorlabs.MotionControl.Joystick.Model.ActionManager
{
    /// <summary>
    /// Interface that allows HidSelectedActionManager (which handles remapping of controller selection only) to access owner's information.
    /// </summary>
    public interface IHIDSelectionOwner
    {
        /// <summary>
        /// get currently selected HID device name
        /// </summary>
        string GetSelectedHIDDevice();
    }
}
