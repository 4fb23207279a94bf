/*
 * Code-behind for the force calibration settings control; its constructor only loads the XAML
 * markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Views
{
    /// <summary>
    /// Interaction logic for ForceCalibSettingsView.xaml
    /// </summary>
    public partial class ForceCalibSettingsView : UserControl
    {
        public ForceCalibSettingsView()
        {
            InitializeComponent();
        }
    }
}
