namespace Thorlabs.MotionControl.Joystick.Views
{
    /// <summary>The controller settings dialog; its data context is the device manager view model.</summary>
    public partial class HidConfigurationView
    {
        public HidConfigurationView()
        {
            InitializeComponent();
        }
    }
}
