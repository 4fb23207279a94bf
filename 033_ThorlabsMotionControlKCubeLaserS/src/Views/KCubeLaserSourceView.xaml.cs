/*
 * Code-behind for the laser source device view. After loading its XAML, it gives the view model
 * factories bound to this control, so the settings dialogs can find their parent window.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.LaserSourceUI.Views
{
    public partial class KCubeLaserSourceView : DeviceUserControl
    {
        public KCubeLaserSourceView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
