/*
 * Inertial motor device panel: the constructor gives the view model settings and device-info
 * factories built on this control. SettingsFactory uses the control to find the window that owns
 * its dialogs.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.Views
{
    public partial class TCubeInertialMotorView : DeviceUserControl
    {
        public TCubeInertialMotorView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
