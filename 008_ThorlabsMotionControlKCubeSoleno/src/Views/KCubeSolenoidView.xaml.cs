/*
 * After its layout loads, the view gives its view model a settings factory and a device-info
 * factory that both hold this control, so their dialogs attach to it.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.Views
{
    public partial class KCubeSolenoidView : DeviceUserControl
    {
        public KCubeSolenoidView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
