using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.Views
{
    public partial class KCubeLaserDiodeSmallView : DeviceUserControl
    {
        public KCubeLaserDiodeSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
