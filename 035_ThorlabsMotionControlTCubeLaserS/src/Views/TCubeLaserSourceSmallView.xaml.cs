/*
 * Compact device view for a laser source. The constructor loads its XAML and gives the view model
 * factories for the settings and device information dialogs, both tied to this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views
{
    public partial class TCubeLaserSourceSmallView : DeviceUserControl
    {
        public TCubeLaserSourceSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

    }
}
