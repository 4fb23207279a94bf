/*
 * Holds only a constructor that builds the control from its XAML through InitializeComponent; no
 * other logic.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for SetMethodDetailsView.xaml
    /// </summary>
    public partial class SetMethodDetailsView : UserControl
    {
        public SetMethodDetailsView()
        {
            InitializeComponent();
        }
    }
}
