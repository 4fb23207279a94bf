/*
 * Wraps a DisplayViewModel in the K-Cube DC servo control and gives the view model the factories
 * it uses to open settings and device-info dialogs from this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.KCube.DCServoUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.DCServoUI.Views
{
    public partial class KCubeDCServoView : DeviceUserControl
    {
        public KCubeDCServoView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
