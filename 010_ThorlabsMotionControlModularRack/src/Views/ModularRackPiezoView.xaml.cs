/*
 * Code-behind for the full piezo panel. It wires dialog factories into the view model, binds the
 * jog parameter editor and the target control, and focuses each drop-down's content when it opens.
 * In the designer the constructor returns before any wiring.
 */
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackPiezoView : DeviceUserControl
    {
        private readonly PiezoDisplayViewModel _viewModel;

        public ModularRackPiezoView(PiezoDisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _viewModel = viewModel;
            
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

            jogParams1.DataContext = viewModel.JogParameters;
            // The target control binds to the whole view model rather than a sub-object, unlike
            // the jog editor.
            targetControlView.DataContext = viewModel;
        }

        /// <summary>
        /// When the target drop-down opens, focus moves into the target control's chosen element.
        /// </summary>
        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(targetControlView.FocusElement());
        }

        /// <summary>
        /// Does the same for the jog drop-down, using the jog parameter editor.
        /// </summary>
        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(jogParams1.FocusElement());
        }
    }

}
