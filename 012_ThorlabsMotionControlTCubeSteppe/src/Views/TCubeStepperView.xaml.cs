/*
 * Wraps a DisplayViewModel in the T-Cube stepper control and gives the view model the factories it
 * uses to open settings and device-info dialogs from this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.StepperMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.Views
{
    public partial class TCubeStepperView : DeviceUserControl
    {
        public TCubeStepperView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
