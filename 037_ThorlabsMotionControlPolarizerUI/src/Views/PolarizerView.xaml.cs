using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.PolarizerUI.ViewModels;

namespace Thorlabs.MotionControl.PolarizerUI.Views
{
    public partial class PolarizerView : DeviceUserControl
    {
        public PolarizerView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
