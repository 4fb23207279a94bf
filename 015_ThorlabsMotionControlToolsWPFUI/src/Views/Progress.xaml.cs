/*
 * User control code-behind; the constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views
{
    public partial class Progress : UserControl
    {
        public Progress()
        {
            InitializeComponent();
        }
    }
}
