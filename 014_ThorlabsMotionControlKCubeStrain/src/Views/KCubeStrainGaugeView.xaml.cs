using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.Views
{
    public partial class KCubeStrainGaugeView : DeviceUserControl
    {
        /// <summary>
        /// The dialog factories are attached to this view, so their windows open over the one
        /// holding it.
        /// </summary>
        public KCubeStrainGaugeView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
