/*
 * Builds a benchtop stepper channel's panel from its XAML. It then gives the view model the
 * factories that open the settings, actuator and device info dialogs, and passes this control so
 * those dialogs are owned by its window.
 */
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.Views
{
    /// <summary>
    /// A benchtop stepper channel's panel, large or small.
    /// </summary>
    public partial class BenchtopStepperMotorView : DeviceUserControl
    {
        public BenchtopStepperMotorView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            // The view model's settings and actuator methods do nothing until these two
            // assignments are made.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
