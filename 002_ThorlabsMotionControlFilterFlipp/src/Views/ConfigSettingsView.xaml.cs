/*
 * Code-behind for the filter flipper configuration page; it only loads its markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.FilterFlipperUI.Views
{
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
