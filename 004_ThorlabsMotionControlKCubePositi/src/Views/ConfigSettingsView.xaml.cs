/*
 * Code-behind for the position aligner configuration page; it only loads its markup.
 */
namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views
{
    public partial class ConfigSettingsView
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
