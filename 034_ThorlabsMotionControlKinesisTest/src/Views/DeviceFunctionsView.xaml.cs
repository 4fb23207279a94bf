/*
 * Code-behind for a user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for DeviceFunctionsView.xaml
    /// </summary>
    public partial class DeviceFunctionsView : UserControl
    {
        public DeviceFunctionsView()
        {
            InitializeComponent();
        }
    }
}
