/*
 * Code-behind of the settings page view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.Views
{
    /// <summary>
    /// Interaction logic for ConfigSettingsView.xaml
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
