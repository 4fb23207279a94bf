/*
 * Dialog window for the filter tuner. It sets its owner, gives the view model a DialogCloseFactory
 * bound to this window so the view model can close it, and then binds the view model as
 * DataContext.
 */
using System.Windows;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.QuadUI.Views
{
    public partial class FilterTunerView
    {
        public FilterTunerView(Window owner, FilterTunerViewModel viewModel)
        {
            InitializeComponent();
            Owner = owner;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
        }
    }
}
