/*
 * Abstract view model base for strain-gauge panels. It drives a StrainGaugeModel through lazily
 * created commands and tracks readiness from device status. The constructor creates a status view
 * model bound to the model and the connection state. InitializeBase stores the configuration,
 * subscribes to the device's StatusChanged event, sets connection state and status, and starts
 * polling when connected. Each status event updates both readiness and the status view model.
 * Uninitialize unsubscribes, runs the base teardown, then stops polling and clears the model
 * reference.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public abstract class AdvancedStrainGaugeDisplayViewModel : CommonDisplayViewModel
    {
        /// <summary>
        /// Created once in the constructor and exposed as DeviceStatus. Status events and
        /// UpdateStatusDisplay both go through it.
        /// </summary>
        private readonly StrainGaugeStatusViewModel _status;

        private StrainGaugeModel _strainGaugeModel;

        private StrainGaugeConfiguration _deviceConfiguration;

        private ICommand _getSetZeroCommand;

        private ICommand _getIdentifyCommand;

        private ICommand _getEnableCommand;

        private ICommand _getDisableCommand;

        private bool _isReady;

        /// <summary>
        /// Supplies the settings that RefreshConfiguration pushes to the model, keyed by the device
        /// serial number.
        /// </summary>
        protected abstract DeviceSettings AttachToSettings(string serialNo);


        #region Commands

        /// <summary>
        /// Commands are created on first read and cached, so bindings share one instance.
        /// </summary>
        public ICommand ClickSetZeroCommand => _getSetZeroCommand ??
                                               (_getSetZeroCommand = new RelayCommand(SetZero));

        public ICommand ClickIdentifyCommand => _getIdentifyCommand ??
                                                (_getIdentifyCommand = new RelayCommand(IdentifyDevice));

        public ICommand ClickEnableCommand => _getEnableCommand ??
                                              (_getEnableCommand = new RelayCommand(EnableDevice));

        public ICommand ClickDisableCommand => _getDisableCommand ??
                                               (_getDisableCommand = new RelayCommand(DisableDevice));

        #endregion

        /// <summary>
        /// The status view model is built here from the model and the base class's ConnectionState,
        /// so it exists before InitializeBase runs.
        /// </summary>
        protected AdvancedStrainGaugeDisplayViewModel(
            DeviceSettingsFactory deviceSettingsFactory,
            StrainGaugeModel strainGaugeModel,
            DisplayTypeEnum displayType,
            string deviceID,
            short? channel = null)
            : base(new ConnectionState(), deviceSettingsFactory, strainGaugeModel, displayType, deviceID, channel)
        {
            _strainGaugeModel = strainGaugeModel;
            _status = new StrainGaugeStatusViewModel(_strainGaugeModel, ConnectionState);

            DisplayType = displayType;
        }

        /// <summary>
        /// The StatusChanged subscription must be matched by Uninitialize; calling this twice would
        /// attach the handler twice. Polling starts only for a connected device, after its info is
        /// fetched.
        /// </summary>
        protected void InitializeBase(StrainGaugeConfiguration strainGaugeConfiguration)
        {
            _deviceConfiguration = strainGaugeConfiguration;

            ConnectionText = _strainGaugeModel.IsConnected ? "Yes" : "No";

            base.InitializeBase(_deviceConfiguration);

            // Specific device event handlers
            _strainGaugeModel.Device.StatusChanged += StatusChanged;

            ConnectionState.SetState(_strainGaugeModel.GetConnectionState());

            RefreshDisplay();

            UpdateStatusBitsDisplay(_strainGaugeModel.Status);

            if (_strainGaugeModel.Device.IsConnected)
            {
                _strainGaugeModel.FetchDeviceInfo();
                _strainGaugeModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }
        }

        public override void Uninitialize()
        {
            // The handler is removed before Disconnect, because Disconnect clears the model
            // through which Device is reached.
            _strainGaugeModel.Device.StatusChanged -= StatusChanged;

            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Intentionally empty; ApplySettings still calls it, and this type has no jog display to
        /// refresh.
        /// </summary>
        protected override void RefreshDisplay()
        {
        }

        /// <summary>
        /// ResetVisibility is shown only while disconnected. ConnectionText reads "Unplugged" when
        /// the USB state is disconnected, otherwise the connection state's text.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;

            ConnectionText = _strainGaugeModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;

            StatusText = "IsReady";

            _status.SetDisplay();
        }

        /// <summary>
        /// Unlike the piezo base, there is no derived-class hook after applying settings.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _strainGaugeModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Readiness depends only on IsBusy; there is no zeroing check here.
        /// </summary>
        private void UpdateStatusBitsDisplay(IStrainGaugeStatus status)
        {
            DeviceStatus.UpdateStatus(status);

            IsReady = !IsBusy;
        }

        public StrainGaugeConfiguration DeviceConfiguration => _deviceConfiguration;

        public bool IsReady
        {
            get => _isReady;
            set
            {
                _isReady = value;
                RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Return a string to be used in the window title bar to identify the device setting panel.
        /// </summary>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

        protected virtual void Disconnect()
        {
            _strainGaugeModel.StopPolling();
            _strainGaugeModel = null;
        }

        /// <summary>
        /// The same status object feeds both the readiness update and the status view model.
        /// </summary>
        private void StatusChanged(object sender, StrainGaugeStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// Runs only when the device is connected and its settings load within the timeout. The
        /// attached settings are applied without persisting.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_strainGaugeModel.Device.IsConnected && _strainGaugeModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _strainGaugeModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        #region ICommands

        private void IdentifyDevice()
        {
            _strainGaugeModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _strainGaugeModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            _strainGaugeModel.DisableDevice();
        }

        private void SetZero()
        {
            _strainGaugeModel?.SetZero();
        }

        #endregion

        /// <summary>
        /// A ViewModel providing updates to the physical controller dependant configuration
        /// </summary>
        public StrainGaugeStatusViewModel DeviceStatus => _status;     
    }
}
