namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Views
{
    using System.Windows.Controls;

    public partial class ConfigSettingsView : UserControl
    {
        /// <summary>
        /// Has no content. SettingsFactory passes two instances into the settings dialog.
        /// </summary>
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
