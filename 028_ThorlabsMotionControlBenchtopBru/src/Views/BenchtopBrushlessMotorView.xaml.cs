/*
 * Builds the full WPF control for one brushless motor channel. The constructor passes the view
 * model to the base class and loads the XAML. Outside the designer, it then points the view
 * model's dialog factories at this control and gives each nested sub-view its own part of the view
 * model. Two drop-down handlers move keyboard focus into the target and jog editors when those
 * menus open.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views
{
    using System.Windows;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.Views;
    using Thorlabs.MotionControl.Tools.WPF;

    using System;
    using System.Windows.Controls;
    using Thorlabs.MotionControl.DeviceManagerUI.Views;
    using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
    using Views.Factories;
    using System.Windows.Interop;
    using System.ComponentModel;
    using Xceed.Wpf.Toolkit;
    using Thorlabs.MotionControl.GenericMotorUI;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    

    /// <summary>
    /// Interaction logic for BenchtopBrushlessMotorView
    /// </summary>
    public partial class BenchtopBrushlessMotorView 
    {
        #region Fields

        /// <summary>
        /// The view model
        /// </summary>
        private readonly BenchtopBrushlessBaseViewModel _viewModel;        

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BenchtopBrushlessMotorView"/> class.
        /// </summary>
        /// <param name="viewModel">The viewModel.</param>
        public BenchtopBrushlessMotorView(BenchtopBrushlessBaseViewModel viewModel)
            : base(viewModel)
        {            
            // Any exception from loading or binding reaches the caller unchanged.
            try
            {
                InitializeComponent();
                // At design time the constructor returns here, so _viewModel keeps its default
                // null and no sub-view is rebound.
                if (DesignerProperties.GetIsInDesignMode(this)){ return;}
                _viewModel = viewModel;
                // replace the dialog factory used by the view model to this views dialog factory
                viewModel.SettingsFactory = new SettingsFactory(this);
                // Like the settings factory, this one is created with this control.
                viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
                // this is because the extended views get their own data context
                this.motorDriveView.DataContext = viewModel.MotorDrive;
                // Sub-views that expose a ViewModel property get the same object as both
                // DataContext and ViewModel.
                this.motorDriveView.ViewModel = viewModel.MotorDrive;
                // The jog and drive parameter panels are bound only through DataContext.
                this.jogParams1.DataContext = viewModel.JogParameters;
                this.driveParams.DataContext = viewModel.ButtonArrayParams;
                // Both button arrays share one velocity controller, so a change made through
                // either array acts on the same object.
                this.buttonArray1.DataContext = viewModel.ButtonVelocityController;
                this.buttonArray1.ViewModel = viewModel.ButtonVelocityController;
                this.buttonArray2.DataContext = viewModel.ButtonVelocityController;
                this.buttonArray2.ViewModel = viewModel.ButtonVelocityController;

                
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        #endregion

        #region Menu events

        /// <summary>
        /// Runs when the target drop-down opens; it focuses the element that the motor drive
        /// sub-view reports.
        /// </summary>
        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(motorDriveView.FocusElement());
        }

        /// <summary>
        /// Runs when the jog drop-down opens; it focuses the jog parameters panel's focus element.
        /// </summary>
        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(jogParams1.FocusElement());
        }

        #endregion
    }
}
