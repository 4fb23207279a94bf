/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views
{
    public partial class ExtendedEventLogDisplayView : UserControl
    {
        public ExtendedEventLogDisplayView()
        {
            InitializeComponent();
        }
    }
}
