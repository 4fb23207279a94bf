namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConfigSettingsView.xaml
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigSettingsView"/> class.
        /// </summary>
        public ConfigSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
