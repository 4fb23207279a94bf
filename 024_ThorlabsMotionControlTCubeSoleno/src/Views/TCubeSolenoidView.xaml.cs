/*
 * Hosts the solenoid panel and gives its view model the dialog factories.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.Views
{
    public partial class TCubeSolenoidView : DeviceUserControl
    {
        public TCubeSolenoidView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // The factories hold this control so their dialogs are owned by its window; a later
            // view replaces them.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
