using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.FilterFlipperUI.ViewModels;

namespace Thorlabs.MotionControl.FilterFlipperUI.Views
{
    public partial class FilterFlipperView : DeviceUserControl
    {
        public FilterFlipperView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
