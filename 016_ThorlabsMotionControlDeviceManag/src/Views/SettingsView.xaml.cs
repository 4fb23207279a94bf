using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsView"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="deviceSettingsFactory">The device settings factory.</param>
        /// <param name="currentConfigUserControl">The current configuration user control.</param>
        /// <param name="startupConfigUserControl">The startup configuration user control.</param>
        public SettingsView(Window parent, ISettingsViewModel viewModel, IDeviceSettingsFactoryFactory deviceSettingsFactory, UserControl currentConfigUserControl, UserControl startupConfigUserControl)
        {
            // Required to prevent XAML errors in Visual Studios - will be ignored during execution
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }

            // Errors thrown while loading the XAML are swallowed, so construction continues with
            // whatever was built.
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }

            // Window position is restored on load and saved on closing under the type name, so
            // every SettingsView instance shares one stored position.
            Loaded += (sender, args) => this.LoadPosition(GetType().Name);
            Closing += (sender, args) => this.SavePosition(GetType().Name);

            // The settings factory is created against this window so device settings dialogs
            // opened from the view model are owned by it.
            viewModel.DeviceSettingsFactory = deviceSettingsFactory.CreateFactory(this);
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;

            // Both configuration controls bind to the view model's inner DataContext, not to the
            // view model itself.
            currentConfigUserControl.DataContext = viewModel.DataContext;
            uiCurrentConfigUserControl.Content = currentConfigUserControl;

            startupConfigUserControl.DataContext = viewModel.DataContext;
            uiStartupConfigUserControl.Content = startupConfigUserControl;

            // Setting Owner keeps the dialog above its parent and lets it centre on the owner.
            Owner = parent;

            // Constrain height to user's desktop size
            MaxHeight = SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Asks for confirmation when a restricted settings checkbox is checked and unchecks it if the user declines.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only checking a box asks for confirmation; unchecking always goes through without a
            // prompt.
            if (e.Source is CheckBox checkbox)
            {
                // Declining the prompt reverts the box to unchecked, so any binding sees it turn
                // on and then off again.
                if (checkbox.IsChecked == true)
                    if (MessageBox.Show(this, _confirmation, "Confirmation required", MessageBoxButton.YesNo,
                            MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        checkbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Prompt text is built once per process and shared by all instances.
        /// </summary>
        private static readonly string _confirmation =
            "Modifying the restricted settings may lead to a degradation of your devices performance" +
                Environment.NewLine + "or potentially damage to your device. Please continue only under guidance " +
                "from a Thorlabs representative." + Environment.NewLine + Environment.NewLine + "Continue yes or no?";
    }
}
