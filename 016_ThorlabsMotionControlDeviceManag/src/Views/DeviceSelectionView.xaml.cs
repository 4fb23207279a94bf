using System.Windows.Controls;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceSelectionView.xaml
    /// </summary>
    public partial class DeviceSelectionView
    {
        public DeviceSelectionView()
        {
            // No DataContext is set here, so the one from the containing element is inherited.
            InitializeComponent();
        }
    }
}
