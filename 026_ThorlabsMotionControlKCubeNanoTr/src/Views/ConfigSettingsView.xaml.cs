namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Views
{
    using System.Windows.Controls;

    public partial class ConfigSettingsView : UserControl
    {
        /// <summary>
        /// The pages of the settings dialog; SettingsFactory passes two instances into it.
        /// </summary>
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
