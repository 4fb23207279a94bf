namespace Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Dialog call back which requests dialog containing HID device configuration
    /// </summary>
    public interface IShowHidConfiguration
    {
        /// <summary>
        /// Request to launch HID configuration page if device driver is installed.
        /// </summary>
        /// <returns>Done or Cancel</returns>
        bool ShowHidConfiguration();
    }
}
