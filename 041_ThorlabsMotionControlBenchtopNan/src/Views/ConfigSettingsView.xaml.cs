/*
 * Code-behind whose constructor loads the control's XAML markup.
 */
namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views
{
    public partial class ConfigSettingsView
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
