/*
 * Compact device view that, after loading its XAML, gives the display view model the factories for
 * the settings and device-info dialogs. Both factories are bound to this control, so their dialogs
 * are owned by this control's window.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;


namespace Thorlabs.MotionControl.TCube.TECUI.Views
{
    /// <summary>
    /// Interaction logic for TCubeTECSmallView.xaml
    /// </summary>
    public partial class TCubeTECSmallView : DeviceUserControl
    {
        public TCubeTECSmallView(DisplayViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
