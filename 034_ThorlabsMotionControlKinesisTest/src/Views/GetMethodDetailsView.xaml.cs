/*
 * Holds only a constructor that loads the control's XAML-defined content through
 * InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for GetMethodDetailsView.xaml
    /// </summary>
    public partial class GetMethodDetailsView : UserControl
    {
        public GetMethodDetailsView()
        {
            this.InitializeComponent();
        }
    }
}
