using System.Windows.Controls;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views
{
    /// <summary>
    /// The settings pages; SettingsFactory passes two instances into the motor settings dialog.
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
