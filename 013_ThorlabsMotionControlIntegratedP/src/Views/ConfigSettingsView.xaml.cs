using System.Windows.Controls;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views
{
    /// <summary>
    /// Shows the settings pages; the settings dialog takes one for each of its configuration panels.
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
