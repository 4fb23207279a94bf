/*
 * Code-behind that only loads the settings view's XAML layout.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.TECUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
