using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.KCube.PiezoUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.PiezoUI.Views
{
    public partial class KCubePiezoSmallView : DeviceUserControl
    {
        /// <summary>
        /// The dialog factories are attached to this view, so their windows open over the one
        /// holding it.
        /// </summary>
        public KCubePiezoSmallView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
