/*
 * Code-behind for the input source settings view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views
{
    /// <summary>
    /// Interaction logic for InputSourceSettingsView.xaml
    /// </summary>
    public partial class InputSourceSettingsView : UserControl
    {
        public InputSourceSettingsView()
        {
            InitializeComponent();
        }
    }
}
