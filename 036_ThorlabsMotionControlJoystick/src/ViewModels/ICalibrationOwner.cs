namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    using Thorlabs.MotionControl.Joystick.Model.HidInput;

    /// <summary>
    /// Extends the view-model owner with calibration checks for analog controls.
    /// </summary>
    internal interface ICalibrationOwner: IHIDViewModelOwner
    {
        /// <summary>
        /// Analog control has changed, we need to verify its status against 
        /// the calibration.
        /// </summary>
        bool Calibrate(HidAnalog value);
    }
}
