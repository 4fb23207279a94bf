/*
 * Full device view that connects the view model's dialog factories to itself, so their dialogs use
 * this control's window as parent. It keeps the view model so it can refuse a focus change while
 * the position graphic popup is open.
 */
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views
{
    public partial class KCubePositionAlignerView : DeviceUserControl
    {
        private readonly DisplayViewModel _viewModel;

        public KCubePositionAlignerView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

            // In the designer, _viewModel stays null and no factories are assigned.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            //save view model
            _viewModel = viewModel;

            //set up GUI factory
            viewModel.FilterTunerFactory = new FilterTunerFactory(this);
            viewModel.SettingsFactory = new SettingsFactory(this);

            viewModel.ShowDeviceInfoFactory =new DeviceInfoFactory(this);
                
        }

        public override bool CanChangeFocus()
        {
            // Focus may move away only while the position graphic popup is closed.
            return !_viewModel.PositionGraphic.IsOpen;
        }

        
    }
}
