using System.Windows.Controls;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views
{
    /// <summary>
    /// The pages of the motor settings dialog; SettingsFactory passes two instances into it.
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
