/*
 * Compact quad control that gives its display view model the filter tuner, settings and device
 * information factories. Each factory is bound to this control, so the dialogs they open are owned
 * by its window. Building another view for the same view model replaces these factories.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.QuadUI.Views
{
    public partial class TCubeQuadSmallView : DeviceUserControl
    {
        public TCubeQuadSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

            viewModel.FilterTunerFactory = new FilterTunerFactory(this);
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
