/*
 * Code-behind for a user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for CommandDetailsView.xaml
    /// </summary>
    public partial class CommandDetailsView : UserControl
    {
        public CommandDetailsView()
        {
            InitializeComponent();
        }
    }
}
