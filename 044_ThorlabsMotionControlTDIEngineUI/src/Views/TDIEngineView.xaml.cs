/*
 * Full device view. It passes the view model to the base class and loads its XAML, then, outside
 * the designer, attaches the settings and device-info factories. It points each child control at
 * the matching part of the view model. Two drop-down Opened handlers move keyboard focus into the
 * panel that opened.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TDIEngineUI.Views.Factories;

namespace Thorlabs.MotionControl.TDIEngineUI.Views
{
    /// <summary>
    /// Interaction logic for TDIEngineView.xaml
    /// </summary>
    public partial class TDIEngineView : DeviceUserControl
    {
        private readonly DisplayViewModel _viewModel;

        public TDIEngineView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            try
            {
                InitializeComponent();
                
                // hope is this won't crash view designer since we have base class with viemodel in it
                if (DesignerProperties.GetIsInDesignMode(this)) return;

                // In design mode the constructor returns before this, leaving _viewModel and the
                // factories unset and the child controls unbound.
                _viewModel = viewModel;
                viewModel.SettingsFactory = new SettingsFactory(this);
                viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
                // motorDriveView and both button arrays receive DataContext and ViewModel, while
                // jogParams1 and driveParams receive only DataContext.
                motorDriveView.DataContext = viewModel.MotorDrive;
                motorDriveView.ViewModel = viewModel.MotorDrive;
                jogParams1.DataContext = viewModel.JogParameters;
                driveParams.DataContext = viewModel.ButtonArrayParams;
                buttonArray1.DataContext = viewModel.ButtonVelocityController;
                buttonArray1.ViewModel = viewModel.ButtonVelocityController;
                // Both button arrays share the same ButtonVelocityController instance.
                buttonArray2.DataContext = viewModel.ButtonVelocityController;
                buttonArray2.ViewModel = viewModel.ButtonVelocityController;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            // Opening the target drop-down focuses whatever element the drive view returns from
            // FocusElement.
            FocusHelper.Focus(motorDriveView.FocusElement());
        }

        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(jogParams1.FocusElement());
        }
    }
}
