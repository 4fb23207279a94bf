using System.Windows.Controls;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views
{
    /// <summary>
    /// Has no content. SettingsFactory passes two instances into the motor settings dialog.
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
