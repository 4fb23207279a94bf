using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.TCube.PiezoUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.PiezoUI.Views
{
    public partial class TCubePiezoView : DeviceUserControl
    {
        /// <summary>
        /// The dialog factories are attached to this view, so their windows open over the one
        /// holding it.
        /// </summary>
        public TCubePiezoView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
