/*
 * Wraps one device's user control for display in a holder, exposing that device's reference,
 * title, simulation flag and image, plus commands for showing device info and closing. Reference,
 * device, title and simulation flag are copied from the control's device view model once, in the
 * constructor, so replacing DeviceUserControl later does not update them. DeviceImage is read
 * through the current control on every access. The close command does not close anything itself;
 * it only asks the owner to.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    public class DeviceHolderViewModel : ObservableObject
    {
        private readonly IDeviceHolderOwner _owner;
        private DeviceUserControl _deviceUserControl;
        private ICommand _getCloseRelayCommand;
        private ICommand _getDeviceInfoCommand;


        /// <summary>
        /// Each command is created on its first read and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand ClickDeviceInfoCommand => _getDeviceInfoCommand ?? (_getDeviceInfoCommand = new RelayCommand(ShowDeviceInfo));
        public ICommand ClickCloseCommand => _getCloseRelayCommand ?? (_getCloseRelayCommand = new RelayCommand(CloseRequest));


        public DeviceHolderViewModel(IDeviceHolderOwner owner, DeviceUserControl deviceUserControl)
        {
            _owner = owner;
            // DeviceViewModel must be assigned before Device, which is read from it.
            DeviceViewModel = deviceUserControl.DeviceViewModel.DeviceReference;
            Device = DeviceViewModel.Device;
            DeviceUserControl = deviceUserControl;
            Title = DeviceUserControl.DeviceViewModel.DeviceTitle;
            IsSimulation = deviceUserControl.DeviceViewModel.IsSimulation;
        }


        public DeviceReferenceViewModel DeviceViewModel { get; }
        public DeviceReference Device { get; }
        public string Name => DeviceViewModel.ToString();
        public bool IsSimulation { get; }


        public DeviceUserControl DeviceUserControl
        {
            get => _deviceUserControl;
            set
            {
                _deviceUserControl = value;
                // Notifies bindings through the expression-based overload, which takes the
                // property name from the lambda.
                RaisePropertyChanged(() => DeviceUserControl);
            }
        }


        public string Title { get; }

        private void ShowDeviceInfo()
        {
            DeviceUserControl.DeviceViewModel.ShowDeviceInfo();
        }

        private void CloseRequest()
        {
           // With a null owner, the close command does nothing.
           _owner?.CloseDevice();
        }

        public BitmapImage DeviceImage => DeviceUserControl.DeviceViewModel.DeviceImage;
    }
}
