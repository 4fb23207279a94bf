using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// The window in which devices are chosen to connect or disconnect; the view model closes it
    /// once its action has run.
    /// </summary>
    public partial class DeviceSelectionView
    {
        public DeviceSelectionView(Window owner, DeviceSelectionViewModel viewModel) : this()
        {
            Owner = owner;
            DataContext = viewModel;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
        }
    }
}
