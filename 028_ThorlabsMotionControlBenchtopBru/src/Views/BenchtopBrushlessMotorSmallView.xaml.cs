/*
 * Builds the compact WPF control for one brushless motor channel: the base class receives the view
 * model, the XAML is loaded, and then the view model's settings and device-info dialog factories
 * are pointed at this control.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views
{
    /// <summary>
    /// Interaction logic for BenchtopBrushlessMotorSmallView.xaml
    /// </summary>
    public partial class BenchtopBrushlessMotorSmallView 
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessMotorSmallView" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public BenchtopBrushlessMotorSmallView(BenchtopBrushlessBaseViewModel viewModel) 
            : base(viewModel)
        {
            InitializeComponent();
            // Each factory is built with this control as its argument, so the view model's
            // settings dialogs and device-info dialogs are created through this view.
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

        #endregion
    }
}
