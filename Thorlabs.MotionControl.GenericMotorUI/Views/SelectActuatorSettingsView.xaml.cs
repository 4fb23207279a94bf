/*
 * Sets up the actuator selection dialog. The view model receives a settings factory and a close
 * factory, both created for this window, then becomes the DataContext, and the parent window
 * becomes the owner.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// Dialog choosing the actuator connected to a motor.
    /// </summary>
    public partial class SelectActuatorSettingsView
    {
        public SelectActuatorSettingsView(Window parent, SelectDeviceActuatorViewModel viewModel)
        {
            InitializeComponent();
            viewModel.DeviceSettingsFactory = new DeviceSettingsFactory(this);
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
            Owner = parent;
        }
    }
}
