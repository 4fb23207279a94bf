/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Controls.Views
{
    /// <summary>
    /// Interaction logic for BlankDevice.xaml
    /// </summary>
    public partial class BlankDevice : UserControl
    {
        public BlankDevice()
        {
            // Builds the elements declared in BlankDevice.xaml; they exist only after this call.
            this.InitializeComponent();
        }
    }
}
