using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
