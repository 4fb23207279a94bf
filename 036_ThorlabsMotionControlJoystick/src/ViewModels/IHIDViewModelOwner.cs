namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// callback interface used to communicate the events that may require updating the user interface
    /// </summary>
    internal interface IHIDViewModelOwner
    {
        /// <summary>
        /// some analog or button control has changed 
        /// </summary>
        /// <param name="control">control that has generated the event</param>
        void ControlUpdated(HidControlBaseViewModel control);
    }
}
