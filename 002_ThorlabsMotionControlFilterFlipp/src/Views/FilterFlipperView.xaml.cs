/*
 * Filter flipper device control that loads its markup, then gives its view model a settings
 * factory and a device-info factory, both bound to this control so the settings dialogs open over
 * its window.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.FilterFlipperUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperUI.Views.Factories;

namespace Thorlabs.MotionControl.FilterFlipperUI.Views
{
    public partial class FilterFlipperView : DeviceUserControl
    {
        public FilterFlipperView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
