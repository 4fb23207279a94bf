/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views
{
    public partial class EventLogDisplayView : UserControl
    {
        public EventLogDisplayView()
        {
            InitializeComponent();
        }
    }
}
