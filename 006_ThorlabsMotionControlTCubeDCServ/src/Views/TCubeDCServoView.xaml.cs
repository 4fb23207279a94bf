/*
 * Full DC servo view that binds its child controls to parts of one DisplayViewModel. The
 * constructor loads the markup and stops there in design mode. Otherwise it installs settings and
 * device info factories built on this control and sets each child's DataContext, plus the
 * ViewModel property on children that have one. Two drop-down handlers move keyboard focus to an
 * element supplied by the motor drive or jog parameters control when a drop-down opens.
 */
namespace Thorlabs.MotionControl.TCube.DCServoUI.Views
{
    using System;
    using System.ComponentModel;

    using System.Windows;
    using GenericMotorUI.Views;
    using Tools.WPF;
    using Factories;
    using DeviceManagerCLI;
    using DeviceManagerUI;
    using DeviceManagerUI.Views.Factories;
    using TCube.DCServoUI.ViewModels;

    /// <summary>
    /// Interaction logic for TCubeDCServoView.xaml
    /// </summary>
    public partial class TCubeDCServoView : DeviceUserControl
    {
        public TCubeDCServoView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            try
            {
                InitializeComponent();

                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    // In the designer, the factories, the bindings and _viewModel all stay unset.
                    return;
                }

                _viewModel = viewModel;
                viewModel.SettingsFactory = new SettingsFactory(this);
                viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

                // Set the DataContext and internal view model property on the Advanced Motor Drive
                // and Button Array Velocity Controller controls
                this.motorDriveView.DataContext = viewModel.MotorDrive;
                // motorDriveView gets both DataContext and ViewModel, while the jog and drive
                // parameter controls below get only DataContext.
                this.motorDriveView.ViewModel = viewModel.MotorDrive;

                //DataContext on the Jog Parameters control
                this.jogParams1.DataContext = viewModel.JogParameters;

                //add port drive params
                this.driveParams.DataContext = viewModel.ButtonArrayParams;
                // Both button arrays share the same ButtonVelocityController instance as their
                // DataContext and ViewModel.
                this.buttonArray1.DataContext = viewModel.ButtonVelocityController;
                buttonArray1.ViewModel = viewModel.ButtonVelocityController;
                this.buttonArray2.DataContext = viewModel.ButtonVelocityController;
                buttonArray2.ViewModel = viewModel.ButtonVelocityController;
            }
            catch (Exception)
            {

                throw;
            }

            
        }

        #region StopInterferenceFromTarget

        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(this.motorDriveView.FocusElement());
        }
        #endregion StopInterferenceFromTarget

        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(this.jogParams1.FocusElement());
        }

        private readonly DisplayViewModel _viewModel;
    }
}
