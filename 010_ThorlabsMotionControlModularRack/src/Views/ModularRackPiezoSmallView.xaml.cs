/*
 * Code-behind for the compact piezo panel. After loading its markup, it gives the view model a
 * settings factory and a device-info factory, both tied to this control, with no designer-mode
 * check.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views.Factories;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackPiezoSmallView : DeviceUserControl
    {
        public ModularRackPiezoSmallView(PiezoDisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

        }
    }

}
