/*
 * Code-behind for the sensor settings view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.TECUI.Views
{
    /// <summary>
    /// Interaction logic for SensorSettingsView.xaml
    /// </summary>
    public partial class SensorSettingsView : UserControl
    {
        public SensorSettingsView()
        {
            InitializeComponent();
        }
    }
}
