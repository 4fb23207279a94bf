namespace Thorlabs.MotionControl.TCube.DCServoUI.Views
{
    using System.Windows;
    using Thorlabs.MotionControl.GenericMotorUI.Views;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    using System.Windows.Controls;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    public partial class ConfigSettingsView : UserControl
    {
        /// <summary>
        /// The settings pages; SettingsFactory passes two instances into the motor settings dialog.
        /// </summary>
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
