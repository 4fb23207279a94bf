/*
 * Full device view that, outside the designer, gives the display view model its settings and
 * device-info factories and binds the jog parameter panel to the view model's jog parameters. It
 * moves keyboard focus into the drop-down editors when they open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.TECUI.Views
{
    /// <summary>
    /// Interaction logic for TCubeTECView.xaml
    /// </summary>
    public partial class TCubeTECView : DeviceUserControl
    {
        private readonly DisplayViewModel _viewModel;
                
        public TCubeTECView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // In the designer the constructor stops after loading the XAML, so no factories are
            // set and _viewModel stays null.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            _viewModel = viewModel;
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
            jogParams1.DataContext = viewModel.JogParameters;            
        }

        /// <summary>
        /// Focus moves to the target edit box as soon as its drop-down opens.
        /// </summary>
        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(_editBox);
        }

        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            FocusHelper.Focus(jogParams1.FocusElement());
        }
    }
}
