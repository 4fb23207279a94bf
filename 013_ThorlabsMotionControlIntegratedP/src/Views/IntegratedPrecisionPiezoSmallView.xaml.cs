using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views.Factories;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views
{
    public partial class IntegratedPrecisionPiezoSmallView : DeviceUserControl
    {
        /// <summary>
        /// The dialog factories are attached to this view, so their windows open over the one
        /// holding it.
        /// </summary>
        public IntegratedPrecisionPiezoSmallView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
