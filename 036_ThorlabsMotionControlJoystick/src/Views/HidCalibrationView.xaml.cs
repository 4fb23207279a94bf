namespace Thorlabs.MotionControl.Joystick.Views
{
    /// <summary>The axis calibration dialog; its data context is the calibration view model.</summary>
    public partial class HidCalibrationView
    {
        public HidCalibrationView()
        {
            InitializeComponent();
        }
    }
}
