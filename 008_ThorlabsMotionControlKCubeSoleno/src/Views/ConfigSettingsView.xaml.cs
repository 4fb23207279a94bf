/*
 * A user control whose code only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
