/*
 * Code-behind for the settings page, which only loads its markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
