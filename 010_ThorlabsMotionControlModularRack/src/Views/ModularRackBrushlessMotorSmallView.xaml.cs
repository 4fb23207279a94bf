/*
 * Code-behind for the compact brushless motor panel. After loading its markup, it gives the view
 * model a brushless settings factory and a device-info factory, both tied to this control. It has
 * no designer-mode check, so the factories are created there too.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views.Factories;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackBrushlessMotorSmallView : DeviceUserControl
    {
        public ModularRackBrushlessMotorSmallView(BrushlessMotorDisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            viewModel.SettingsFactory = new BrushlessSettingsFactory(this); 
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
