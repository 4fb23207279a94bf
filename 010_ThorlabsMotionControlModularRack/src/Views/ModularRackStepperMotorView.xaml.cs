/*
 * Code-behind for the full stepper motor panel. It wires dialog factories into the view model,
 * gives each child control its part of the view model, and focuses a drop-down's content on
 * opening. Its wiring matches the brushless panel except that it uses the general SettingsFactory.
 * In the designer the constructor returns before any wiring.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackStepperMotorView : DeviceUserControl
    {
        private readonly StepperMotorDisplayViewModel _viewModel;

        public ModularRackStepperMotorView(StepperMotorDisplayViewModel viewModel) : base(viewModel)
        {
            // The catch only rethrows with "throw;", so exceptions from loading or wiring pass to
            // the caller with their stack trace intact.
            try
            {

                InitializeComponent();


                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                _viewModel = viewModel;

                viewModel.SettingsFactory = new SettingsFactory(this);
                viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

                // DataContext and ViewModel get the same object, so the control's bindings and
                // code see one instance.
                motorDriveView.DataContext = viewModel.MotorDrive;
                motorDriveView.ViewModel = viewModel.MotorDrive;
                jogParams1.DataContext = viewModel.JogParameters;
                driveParams.DataContext = viewModel.ButtonArrayParams;
                // Both button arrays share one velocity controller, as DataContext and as
                // ViewModel.
                buttonArray1.DataContext = viewModel.ButtonVelocityController;
                buttonArray1.ViewModel = viewModel.ButtonVelocityController;
                buttonArray2.DataContext = viewModel.ButtonVelocityController;
                buttonArray2.ViewModel = viewModel.ButtonVelocityController;
            }
            catch (Exception)
            {

                throw;
            }
            
        }

        /// <summary>
        /// When the target drop-down opens, focus moves into the motor drive view so input goes
        /// there at once.
        /// </summary>
        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(motorDriveView.FocusElement());
        }

        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(jogParams1.FocusElement());
        }
    }
}
