/*
 * Builds the vertical stage control over its view model and gives that view model device info and
 * settings factories built over this control. The settings dialogs then find their owner window
 * through this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.VerticalStageUI.ViewModels;
using Thorlabs.MotionControl.VerticalStageUI.Views.Factories;

namespace Thorlabs.MotionControl.VerticalStageUI.Views
{
    public partial class VerticalStageView : DeviceUserControl
    {
        public VerticalStageView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
            viewModel.SettingsFactory = new SettingsFactory(this);
        }
    }
}
