/*
 * Full BenchtopNanoTrak panel. Building it gives the view model settings and device info factories
 * whose dialogs belong to this control's window. It also keeps the view model so the circle
 * position button can open the position popup.
 */
using System.Windows;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views
{
    public partial class BenchtopNanoTrakView : DeviceUserControl
    {
        private readonly DisplayViewModel _viewModel;

        public BenchtopNanoTrakView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

            // The click handler below reads this field to reach PositionGraphic.
            _viewModel = viewModel;
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

        /// <summary>
        /// Opens the circle position entry, filled from the current circle position.
        /// </summary>
        private void CirclePosition_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.PositionGraphic.OpenPopup();
        }
    }
}
