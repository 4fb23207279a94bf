/*
 * Settings page code-behind; the constructor loads its XAML content.
 */
namespace Thorlabs.MotionControl.TCube.NanoTrakUI.Views
{
    public partial class ConfigSettingsView
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
