/*
 * Compact device view that connects the view model's tuner, settings and device-info dialog
 * factories to itself. Each dialog then finds its parent window from this control.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views
{
    public partial class KCubePositionAlignerSmallView : DeviceUserControl
    {


        public KCubePositionAlignerSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

            //set up GUI factory
            viewModel.FilterTunerFactory = new FilterTunerFactory(this);
            // Unlike the full view, this runs even in design mode and keeps no reference to the
            // view model.
            viewModel.SettingsFactory = new SettingsFactory(this);

            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
                
        }
    }
}
