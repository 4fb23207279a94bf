/*
 * Code-behind for the configuration settings panel; it only loads its XAML.
 */
namespace Thorlabs.MotionControl.TCube.QuadUI.Views
{
    public partial class ConfigSettingsView
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
