/*
 * Holds only the constructor, which loads the XAML-defined layout through InitializeComponent;
 * nothing else happens here.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for GetPropertyDetailsView.xaml
    /// </summary>
    public partial class GetPropertyDetailsView : UserControl
    {
        public GetPropertyDetailsView()
        {
            InitializeComponent();
        }
    }
}
