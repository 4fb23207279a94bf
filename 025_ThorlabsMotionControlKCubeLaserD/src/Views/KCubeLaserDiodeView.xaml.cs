/*
 * Hosts the full laser diode panel and gives its view model the dialog factories.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.Views
{
    public partial class KCubeLaserDiodeView : DeviceUserControl
    {
        public KCubeLaserDiodeView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // The factories hold this control, so dialogs get its window as owner; a later view
            // replaces them.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
