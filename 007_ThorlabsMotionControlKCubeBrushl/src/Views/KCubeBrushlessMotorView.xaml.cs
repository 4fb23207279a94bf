using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views
{
    public partial class KCubeBrushlessMotorView : DeviceUserControl
    {
        public KCubeBrushlessMotorView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
