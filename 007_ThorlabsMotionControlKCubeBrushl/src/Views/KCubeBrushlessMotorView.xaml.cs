/*
 * After loading its layout, the view gives its view model a settings factory and a device-info
 * factory tied to this control, so their dialogs open over the window that holds it.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views
{
    public partial class KCubeBrushlessMotorView : DeviceUserControl
    {
        public KCubeBrushlessMotorView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
