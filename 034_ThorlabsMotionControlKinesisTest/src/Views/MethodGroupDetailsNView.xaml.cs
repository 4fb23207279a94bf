/*
 * Holds only the constructor, which calls InitializeComponent to load the XAML-defined layout; no
 * further behaviour.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for MethodGroupDetailsNView.xaml
    /// </summary>
    public partial class MethodGroupDetailsNView : UserControl
    {
        public MethodGroupDetailsNView()
        {
            InitializeComponent();
        }
    }
}
