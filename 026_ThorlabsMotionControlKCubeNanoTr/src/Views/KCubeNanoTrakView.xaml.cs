using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Views
{
    /// <summary>
    /// The K-Cube NanoTrak's panel; its dialogs find their owner through this control.
    /// </summary>
    public partial class KCubeNanoTrakView : DeviceUserControl
    {
        public KCubeNanoTrakView(DisplayViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.SettingsFactory = new SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
            _viewModel = viewModel;
        }

        private readonly DisplayViewModel _viewModel;

        /// <summary>
        /// Opening the set circle box fills its X and Y editors from the circle's position.
        /// </summary>
        private void SetCircleButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel.PositionGraphic.OpenPopup();
        }
    }
}
