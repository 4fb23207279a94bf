/*
 * Panel view for the brushless motor. Building it gives the view model a settings factory and a
 * device info factory owned by this view, replacing any set by an earlier view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.Views
{
    public partial class TCubeBrushlessMotorView : DeviceUserControl
    {
        public TCubeBrushlessMotorView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
