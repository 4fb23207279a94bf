/*
 * Small DC servo view that loads its markup and then gives its view model a settings factory and a
 * device info factory, both built around this control.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.TCube.DCServoUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.DCServoUI.Views
{
    /// <summary>
    /// Interaction logic for TCubeDCServoSmallView.xaml
    /// </summary>
    public partial class TCubeDCServoSmallView : DeviceUserControl
    {
        public TCubeDCServoSmallView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();

            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

    }
}
