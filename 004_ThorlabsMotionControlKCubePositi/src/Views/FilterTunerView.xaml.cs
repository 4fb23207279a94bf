/*
 * Dialog window for a filter tuner view model: owned by the given window, closable by the view
 * model through a close factory, and disposes the view model once closed.
 */
using System.Windows;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views
{
    public partial class FilterTunerView
    {
        public FilterTunerView(Window owner, FilterTunerViewModel viewModel)
        {
            InitializeComponent();
            Owner = owner;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
            Closed += (s, e) => viewModel.Dispose();
        }
    }
}
