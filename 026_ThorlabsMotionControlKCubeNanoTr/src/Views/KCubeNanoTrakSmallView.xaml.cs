/*
 * Builds the compact K-Cube NanoTrak panel. After InitializeComponent, the constructor makes the
 * view model the DataContext for bindings. It then gives the view model a SettingsFactory and a
 * DeviceInfoFactory, both built on this control, so the view model can open those views through
 * them.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Views
{
    /// <summary>
    /// The K-Cube NanoTrak's panel; its dialogs find their owner through this control.
    /// </summary>
    public partial class KCubeNanoTrakSmallView : DeviceUserControl
    {
        public KCubeNanoTrakSmallView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }
}
