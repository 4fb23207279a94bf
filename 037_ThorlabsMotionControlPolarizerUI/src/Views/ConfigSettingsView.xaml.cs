/*
 * Code-behind for the configuration page that SettingsFactory passes twice into SettingsView.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.PolarizerUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
