using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// What the dialog of several settings pages needs from its view model.
    /// </summary>
    public interface IMultiSettingsViewModel
    {
        IDialogCloseFactory DialogCloseFactory { get; set; }
    }

    /// <summary>
    /// One dialog holding the settings of a controller and each of its channels; the view model
    /// builds the page of each.
    /// </summary>
    public partial class MultiSettingsView
    {
        public MultiSettingsView(Window parent, IMultiSettingsViewModel viewModel, IDeviceSettingsFactoryFactory deviceSettingsFactory, UserControl currentConfigUserControl, UserControl startupConfigUserControl)
        {
            InitializeComponent();
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
            Owner = parent;
            MaxHeight = SystemParameters.PrimaryScreenHeight;
        }
    }
}
