/*
 * Small NanoTrak panel: after loading its XAML, it keeps the view model and installs settings and
 * device info factories bound to itself, so dialogs the view model opens are owned by this panel's
 * window; the circle position button opens the view model's position popup.
 */
using System.Windows;
using Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.NanoTrakUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.Views
{
    public partial class TCubeNanoTrakSmallView : DeviceUserControl
    {
        private readonly DisplayViewModel _viewModel;

        public TCubeNanoTrakSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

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
