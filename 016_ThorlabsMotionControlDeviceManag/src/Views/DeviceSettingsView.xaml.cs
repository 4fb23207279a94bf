/*
 * Code-behind for an owned settings dialog bound to a DeviceSettingsViewModel. The constructor
 * restores and saves the window position around its lifetime and gives the view model a
 * DialogCloseFactory built around this window before binding it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceSettingsView.xaml
    /// </summary>
    public partial class DeviceSettingsView
    {
        
        private readonly DeviceSettingsViewModel _viewModel;

        public DeviceSettingsView(Window parent, DeviceSettingsViewModel viewModel)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }

            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }

            // The position is restored on Loaded and stored on Closing, keyed by the runtime type
            // name.
            Loaded += (sender, args) => { this.LoadPosition(GetType().Name); };

            Closing += (sender, args) => { this.SavePosition(GetType().Name); };


            _viewModel = viewModel;
            // Assigned before DataContext, so the view model already holds a factory tied to this
            // window when the bindings attach.
            _viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
            Owner = parent;
        }
    }
}
