namespace Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces
{
    using Thorlabs.MotionControl.Joystick.Model.HidInput;

    /// <summary>
    /// Dialog call back to see Calibration dialog on a specific HID analog 
    /// controls
    /// </summary>
    internal interface IShowHidCalibration
    {
        /// <summary>
        /// Request to launch the calibration page, maybe all HID devices
        /// will not support calibration
        /// </summary>
        /// <param name="controller">Controller to calibrate</param>
        /// <param name="value">Control to calibrate</param>
        /// <returns>bool if the function was executed</returns>
        bool ShowHidCalibration(string controller, HidAnalog value);
    }
}
