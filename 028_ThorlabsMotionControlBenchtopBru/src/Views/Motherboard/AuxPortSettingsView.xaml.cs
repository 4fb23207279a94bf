namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views.Motherboard
{
    using System.Windows.Controls;
    
    /// <summary>
    /// Interaction logic for AuxPortSettingsView.xaml
    /// </summary>
    public partial class AuxPortSettingsView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AuxPortSettingsView"/> class.
        /// </summary>
        public AuxPortSettingsView()
        {
            // The layout is defined entirely in XAML; this only loads it.
            InitializeComponent();
        }
        #endregion
    }
}
