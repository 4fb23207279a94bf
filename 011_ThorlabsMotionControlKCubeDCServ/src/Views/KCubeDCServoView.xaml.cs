using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.DCServoUI.Views
{
    public partial class KCubeDCServoView : DeviceUserControl
    {
        public KCubeDCServoView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
