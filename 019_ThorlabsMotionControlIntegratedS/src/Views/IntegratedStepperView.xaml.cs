using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views.Factories;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views
{
    /// <summary>
    /// One view for every integrated stepper and both sizes; it installs the dialog factories on
    /// its view model.
    /// </summary>
    public partial class IntegratedStepperView : DeviceUserControl
    {
        public IntegratedStepperView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
