using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for FreeMessageView.xaml
    /// </summary>
    public partial class FreeMessageView : UserControl
    {
        /// <summary>
        /// Only loads the XAML-defined content; no data context is set here.
        /// </summary>
        public FreeMessageView()
        {
            InitializeComponent();
        }
    }
}
