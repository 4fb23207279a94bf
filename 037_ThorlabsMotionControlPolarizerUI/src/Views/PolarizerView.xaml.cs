/*
 * Polarizer device panel. It hands its view model to the base control, then gives it dialog
 * factories bound to this control so that dialogs open over its window.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.PolarizerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerUI.Views.Factories;

namespace Thorlabs.MotionControl.PolarizerUI.Views
{
    public partial class PolarizerView : DeviceUserControl
    {
        public PolarizerView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
