/*
 * Hosts the K-Cube stepper panel and gives its view model the dialog factories.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.StepperMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.Views
{
    public partial class KCubeStepperView : DeviceUserControl
    {
        public KCubeStepperView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            // Both factories hold this control so their dialogs get its window as owner; a view
            // model shared by several views keeps the last view's factories.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
