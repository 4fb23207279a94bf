using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.Views
{
    public partial class TCubeLaserDiodeView : DeviceUserControl
    {
        public TCubeLaserDiodeView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
