/*
 * Device view that, when built, gives its view model settings and device info factories bound to
 * this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.Views
{
    public partial class TCubeLaserDiodeView : DeviceUserControl
    {
        public TCubeLaserDiodeView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // The factories hold this control so that their dialogs find its window as owner.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
