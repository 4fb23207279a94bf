/*
 * Code-behind that loads the inertial motor settings page markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
