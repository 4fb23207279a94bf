/*
 * Full device view for a laser source. The constructor loads the XAML, gives the view model
 * factories for the settings and device information dialogs, and binds the jog parameter panel.
 * The two drop-down handlers move keyboard focus into the editor inside each drop-down when it
 * opens.
 */
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;
using Xceed.Wpf.Toolkit;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views
{
    public partial class TCubeLaserSourceView : DeviceUserControl
    {
        readonly DisplayViewModel _viewModel;

        public TCubeLaserSourceView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            // In the designer the constructor stops here, so _viewModel stays null and no
            // factories or jog bindings are set.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _viewModel = viewModel;

            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

            // The jog panel is bound to the view model's jog parameters rather than to the whole
            // view model.
            jogParams1.DataContext = viewModel.JogParameters;
        }

        #region Dropdown opened

        private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            // Focus goes to _editBox when the target drop-down opens, so the user can type
            // straight away.
            FocusHelper.Focus((UIElement)_editBox);
        }

        private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
        {
            // jogParams1 supplies the element that receives focus.
            FocusHelper.Focus(jogParams1.FocusElement());
        }


        #endregion
    }


}
