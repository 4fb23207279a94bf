/*
 * Code-behind that only loads its XAML. SettingsFactory supplies two instances of it to each motor
 * settings dialog.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TDIEngineUI.Views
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
