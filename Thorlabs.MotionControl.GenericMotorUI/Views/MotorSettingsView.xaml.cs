/*
 * Builds the motor settings dialog window, places a MotorSettingsViewUC holding the view model,
 * settings factory and both configuration controls inside it, and gives the view model a way to
 * close the window.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// The motor settings dialog: a window around the settings user control.
    /// </summary>
    public partial class MotorSettingsView
    {
        public MotorSettingsView(Window parent, ISettingsViewModel viewModel, IDeviceSettingsFactoryFactory deviceSettingsFactory, UserControl currentConfigUserControl, UserControl startupConfigUserControl)
        {
            InitializeComponent();
            uiSettings.Content = new MotorSettingsViewUC(this, viewModel, deviceSettingsFactory, currentConfigUserControl, startupConfigUserControl);
            // The view model closes this window through the factory given here.
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            // An owned window stays above its owner and closes with it.
            Owner = parent;
            // The dialog can grow no taller than the primary screen.
            MaxHeight = SystemParameters.PrimaryScreenHeight;
        }
    }
}
