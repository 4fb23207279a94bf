/*
 * Code-behind for a rack NanoTrak device panel. After loading its markup, it gives the view model
 * a settings factory and a device-info factory tied to this control. It then keeps a slider-busy
 * flag in the status view model in step with mouse capture, and reports whether focus may leave
 * while the position graphic is open. In the designer the constructor returns early, so _viewModel
 * stays null, and the handlers and CanChangeFocus would fail there.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackNanoTrakView : DeviceUserControl
    {
        /// <summary>
        /// Set only at runtime, after the designer check; it stays null in design mode.
        /// </summary>
        private readonly NanoTrakDisplayViewModel _viewModel;

        public ModularRackNanoTrakView(NanoTrakDisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _viewModel = viewModel;

            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

        /// <summary>
        /// The cast assumes DeviceStatus is the NanoTrak status view model and throws
        /// InvalidCastException otherwise. Together with the lost-capture handler, this keeps
        /// IsSliderBusy true from capture gain until capture loss.
        /// </summary>
        private void UIElement_OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            ((NanoTrakStatusBaseViewModel<GenericNanoTrakUI.Model.NanoTrakModel, NanoTrakStatus>)(_viewModel.DeviceStatus)).IsSliderBusy = true;
        }

        /// <summary>
        /// Clears the flag set on capture gain, so a drag that ends by any means that releases
        /// capture resets it.
        /// </summary>
        private void UIElement_OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            ((NanoTrakStatusBaseViewModel<GenericNanoTrakUI.Model.NanoTrakModel, NanoTrakStatus>)(_viewModel.DeviceStatus)).IsSliderBusy = false;
        }

        /// <summary>
        /// Returns false while the position graphic is open, so the panel reports that focus may
        /// not change until it closes.
        /// </summary>
        public override bool CanChangeFocus()
        {
            return _viewModel.PositionGraphic.IsOpen == false;
        }
    }
}
