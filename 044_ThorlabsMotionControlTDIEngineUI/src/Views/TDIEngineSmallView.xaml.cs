/*
 * Compact device view. After loading its XAML it hands the view model a settings factory and a
 * device-info factory bound to this control, so dialogs opened from the small view are owned by
 * its window.
 */
using Thorlabs.MotionControl.TDIEngineUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.TDIEngineUI.Views.Factories;

namespace Thorlabs.MotionControl.TDIEngineUI.Views
{
    /// <summary>
    /// Interaction logic for TDIEngineSmallView.xaml
    /// </summary>
    public partial class TDIEngineSmallView : DeviceUserControl
    {
        public TDIEngineSmallView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
