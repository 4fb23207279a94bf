/*
 * Code-behind for a user control whose layout is defined in its XAML; the constructor only loads
 * it.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    /// <summary>
    /// Interaction logic for DeviceNameTagActionView.xaml
    /// </summary>
    public partial class DeviceNameTagActionView : UserControl
    {
        public DeviceNameTagActionView()
        {
            InitializeComponent();
        }
    }
}
