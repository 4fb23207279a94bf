/*
 * Builds the motor settings panel. The view model gets a settings factory created for the parent
 * window, and the panel binds to the view model. The two given pages are hosted, and each is bound
 * to the view model's inner DataContext rather than to the view model itself.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// Current and startup settings of a motor; both pages show the view model's inner
    /// DataContext.
    /// </summary>
    public partial class MotorSettingsViewUC
    {
        public MotorSettingsViewUC(Window parent, ISettingsViewModel viewModel, IDeviceSettingsFactoryFactory deviceSettingsFactory, UserControl currentConfigUserControl, UserControl startupConfigUserControl)
        {
            InitializeComponent();
            viewModel.DeviceSettingsFactory = deviceSettingsFactory.CreateFactory(parent);
            DataContext = viewModel;
            // Each page is bound before it becomes the host's Content, so it enters the visual
            // tree with its data already set.
            currentConfigUserControl.DataContext = viewModel.DataContext;
            uiCurrentConfigUserControl.Content = currentConfigUserControl;
            startupConfigUserControl.DataContext = viewModel.DataContext;
            uiStartupConfigUserControl.Content = startupConfigUserControl;
        }
    }
}
