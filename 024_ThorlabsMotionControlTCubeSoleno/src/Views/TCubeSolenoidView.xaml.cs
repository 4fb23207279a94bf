using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.Views
{
    public partial class TCubeSolenoidView : DeviceUserControl
    {
        public TCubeSolenoidView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
