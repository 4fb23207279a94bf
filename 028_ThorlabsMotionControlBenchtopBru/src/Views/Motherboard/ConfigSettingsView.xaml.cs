namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views.Motherboard
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interaction logic for ConfigSettingsView.xaml
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigSettingsView" /> class.
        /// </summary>
        public ConfigSettingsView()
        {
            // The layout is defined entirely in XAML; this only loads it.
            InitializeComponent();
        }

        #endregion
    }
}
