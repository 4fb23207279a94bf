/*
 * Full-size quad control. Like the small view, it points the display view model's dialog factories
 * at itself. It also keeps the view model so that SetDemand_Click can send a typed X, Y demand to
 * the position graphic.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.QuadUI.Views
{
    public partial class TCubeQuadView : DeviceUserControl
    {
        /// <summary>
        /// Kept because the click handler needs PositionGraphic after construction.
        /// </summary>
        private readonly DisplayViewModel _viewModel;

        public TCubeQuadView(DisplayViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();

            _viewModel = viewModel;

            viewModel.FilterTunerFactory = new FilterTunerFactory(this);
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }

        /// <summary>
        /// Sends the entered demand position as a completed move of the graphic's output point.
        /// </summary>
        private void SetDemand_Click(object sender, RoutedEventArgs e)
        {
            // Both boxes must parse with double.TryParse in the current culture; if either fails,
            // for example "1.5" and "abc", nothing is sent.
            if (double.TryParse(_demandX.Text, out double x) && double.TryParse(_demandY.Text, out double y))
            {
                var graphic = _viewModel.PositionGraphic;
                // The typed X, Y are converted by PositionToUnit before UpdateUnitTarget, so the
                // graphic's position units apply to them.
                graphic.UpdateUnitTarget(graphic.PositionToUnit(new Point(x, y)), PositionGraphicViewModel.OutputChangeEventArgs.UpdateModes.Final);
            }
        }
    }
}
