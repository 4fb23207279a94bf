/*
 * Ties one GenericAdvancedMotorModel to the child view models for drive, jog, button velocity and
 * status, and keeps them in step with the device. The constructor builds every child from the same
 * model. A derived panel then calls InitializeBase with the loaded configuration, which subscribes
 * to the device's StatusChanged event and reads the configuration and the display. Status events
 * may arrive off the UI thread, so they are moved to the dispatcher before UpdateStatus copies
 * them into DeviceStatus, the position controller and the busy and status text. ApplySettings and
 * UpdateUI reread the display after settings change, and Uninitialize removes the status handler
 * through Disconnect.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Base of every motor panel: position, status, home / move / jog / stop and the settings in
    /// force. The device part supplies the settings type and the actuator checks.
    /// </summary>
    public abstract class AdvancedMotorDisplayViewModel : CommonDisplayViewModel
    {
        /// <summary>
        /// The one motor model that every child view model, command and status read in this class
        /// goes through.
        /// </summary>
        private readonly GenericAdvancedMotorModel _motorModel;
        /// <summary>
        /// Holds the configuration set in InitializeBase. It is exposed as MotorMoveSettings, so
        /// settings dialogs see the same configuration and the model's current unit converter and
        /// limits.
        /// </summary>
        private readonly MotorMoveSettingsSource _motorMoveSettings;
        /// <summary>
        /// Null until a derived panel assigns one; UpdateStatus and MotorDriveViewModel.Move both
        /// skip position work while it is null.
        /// </summary>
        private PositionControlViewModel _positionController;
        /// <summary>
        /// Part number of the configured settings, set by RefreshConfiguration; null while no
        /// configuration is loaded.
        /// </summary>
        private string _actuatorProductID;
        /// <summary>
        /// Each command is created on its first read and then reused, so every binding gets the
        /// same instance.
        /// </summary>
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;

        /// <summary>
        /// The base receives a new ConnectionState. The children built here only hold the model;
        /// their values stay empty until RefreshDisplay refreshes them while the device is
        /// connected.
        /// </summary>
        protected AdvancedMotorDisplayViewModel(DeviceSettingsFactory deviceSettingsFactory, GenericAdvancedMotorModel motorModel,
            DisplayTypeEnum displayType, MotorStatusViewModel statusViewModel, string deviceID, short? channel = null)
            : base(new ConnectionState(), deviceSettingsFactory, motorModel, displayType, deviceID, channel)
        {
            _motorModel = motorModel;
            DeviceStatus = statusViewModel;
            _motorMoveSettings = new MotorMoveSettingsSource(motorModel);
            MotorDrive = new MotorDriveViewModel(this);
            JogParameters = new ExtJogParamsViewModel(motorModel);
            ButtonArrayParams = new ExtDriveArrayParamsViewModel(motorModel);
            ButtonVelocityController = new ButtonArrayVelocityControllerViewModel(motorModel);
        }

        #region Abstract members

        /// <summary>
        /// Called by RefreshConfiguration with the configuration's serial number; the returned
        /// settings are not used here.
        /// </summary>
        protected abstract DeviceSettings AttachToSettings(string serialNo);

        protected abstract void ImplementSettings(bool persist);

        public abstract void CheckDeviceSettings(bool reset);

        public abstract Action<Window> CheckAndDeferDeviceSettings(bool reset);

        #endregion

        #region Properties

        /// <summary>
        /// Fixed at construction. UpdateStatus feeds it each new status, and its IsInMotion and
        /// IsHoming flags decide IsBusy and StatusText.
        /// </summary>
        public MotorStatusViewModel DeviceStatus { get; }

        public PositionControlViewModel PositionController
        {
            get { return _positionController; }
            // Raises the change for bindings on this view model; MotorDriveViewModel reads the
            // current value again on each access.
            set { _positionController = value; RaisePropertyChanged(() => PositionController); }
        }

        public MotorDriveViewModel MotorDrive { get; }

        public ExtJogParamsViewModel JogParameters { get; }

        public ExtDriveArrayParamsViewModel ButtonArrayParams { get; }

        public ButtonArrayVelocityControllerViewModel ButtonVelocityController { get; }

        /// <summary>
        /// The same source object for the life of this view model; only its DeviceConfiguration
        /// changes, when InitializeBase runs.
        /// </summary>
        public IMotorMoveSettings MotorMoveSettings => _motorMoveSettings;

        /// <summary>
        /// Sends identify to the device, which flashes its front panel LED.
        /// </summary>
        public ICommand ClickIdentifyCommand => _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(() => _motorModel.IdentifyDevice()));

        /// <summary>
        /// Enables the motor, then requests the status so the panel shows it enabled.
        /// </summary>
        public ICommand ClickEnableCommand => _getEnableCommand ?? (_getEnableCommand = new RelayCommand(() => _motorModel.EnableDevice()));

        /// <summary>
        /// Disables the motor, then requests the status so the panel shows it disabled.
        /// </summary>
        public ICommand ClickDisableCommand => _getDisableCommand ?? (_getDisableCommand = new RelayCommand(() => _motorModel.DisableDevice()));

        public string ActuatorProductID
        {
            get { return _actuatorProductID; }
            private set { _actuatorProductID = value; RaisePropertyChanged(() => ActuatorProductID); }
        }

        /// <summary>
        /// Name of the settings in force, for the settings window title.
        /// </summary>
        public string DeviceSettingsTitle => _motorMoveSettings.DeviceConfiguration?.DeviceSettingsGenericName;

        /// <summary>
        /// Internal so that MotorDriveViewModel can home, move and stop the same model.
        /// </summary>
        internal GenericAdvancedMotorModel MotorModel => _motorModel;

        #endregion

        /// <summary>
        /// Virtual so a device panel can answer some features itself; by default the name is passed
        /// to the model unchanged.
        /// </summary>
        public virtual object GetFeature(string featureName)
        {
            return _motorModel.GetFeature(featureName);
        }

        /// <summary>
        /// Takes the loaded configuration, then reads the settings in force and the status.
        /// </summary>
        protected void InitializeBase(MotorConfiguration motorConfiguration)
        {
            // Stored before anything else, because RefreshConfiguration and DeviceSettingsTitle
            // read the configuration from here.
            _motorMoveSettings.DeviceConfiguration = motorConfiguration;
            base.InitializeBase(motorConfiguration);
            // Seeds the connection state from the model before the status display and target
            // checks use it.
            ConnectionState.SetState(_motorModel.GetConnectionState());
            // Each call adds one handler and Disconnect removes one, so the two calls must be
            // paired.
            _motorModel.Device.StatusChanged += OnStatusChanged;
            // Attaches the settings for the configured serial number, then reads jog, velocity and
            // status values from the device.
            RefreshConfiguration();
            RefreshDisplay();
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            // The base teardown runs first, then the status handler is removed.
            Disconnect();
        }

        protected virtual void Disconnect()
        {
            // With no device there is no event to leave.
            if (_motorModel.Device != null)
            {
                _motorModel.Device.StatusChanged -= OnStatusChanged;
            }
        }

        /// <summary>
        /// Hands the settings to the device, then refreshes what is shown from them.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // The persist flag is passed to the model unchanged. Configuration and display are
            // then reread, so the panel shows what the device now holds, before the base is told
            // the settings were updated.
            _motorModel.SetSettings(settings, persist);
            RefreshConfiguration();
            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Ignores which section changed; any settings update rereads the whole display.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            RefreshDisplay();
        }

        protected override void UpdateStatusDisplay()
        {
            // Reset is offered only while the device is disconnected.
            ResetVisibility = !ConnectionState.Connected;
            ConnectionText = ConnectionState.ConnectedText;
            IsConnected = ConnectionState.Connected;
        }

        protected override void RefreshConfiguration()
        {
            var configuration = _motorMoveSettings.DeviceConfiguration;
            ActuatorProductID = configuration?.DeviceSettingsPartNumber;
            // With no configuration, ActuatorProductID becomes null and no settings are attached.
            if (configuration != null)
            {
                AttachToSettings(configuration.SerialNo);
            }
        }

        protected override void RefreshDisplay()
        {
            // Each child refresh does nothing while the model is disconnected, so it keeps its
            // earlier values.
            JogParameters.Refresh();
            ButtonArrayParams.Refresh();
            UpdateStatus(_motorModel.Status);
        }

        private void OnStatusChanged(object sender, StatusEventArgs e)
        {
            // With no WPF application, or when already on the UI thread, the update runs at once.
            // Otherwise BeginInvoke queues it and returns before it runs. The status is read from
            // the model when the update runs, not from the event arguments, so a queued update
            // shows the latest status.
            if (System.Windows.Application.Current == null || System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                UpdateStatus(_motorModel.Status);
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => UpdateStatus(_motorModel.Status)));
            }
        }

        private void UpdateStatus(StatusBase status)
        {
            // A null status leaves the display as it was.
            if (status == null)
            {
                return;
            }
            DeviceStatus.UpdateStatus(status);
            // The position is read fresh from the model rather than taken from the status object.
            PositionController?.UpdatePosition(_motorModel.CurrentPosition());
            IsBusy = DeviceStatus.IsInMotion;
            // Moving wins over homing: with IsInMotion and IsHoming both true the text is
            // "Moving". IsBusy follows motion alone.
            StatusText = DeviceStatus.IsInMotion ? "Moving" : DeviceStatus.IsHoming ? "Homing" : "Ready";
        }

        internal void StopPressed()
        {
            // The device is stopped first; only then does the base react to the stop button.
            _motorModel.StopImmediate();
            StopButtonPressed();
        }

        /// <summary>
        /// Adapts the model to IMotorMoveSettings for the settings dialogs. The names come from the
        /// configuration and stay null until it is set; the unit converter and the limits are read
        /// from the model on each access.
        /// </summary>
        private class MotorMoveSettingsSource : IMotorMoveSettings
        {
            private readonly GenericAdvancedMotorModel _model;

            public MotorMoveSettingsSource(GenericAdvancedMotorModel model)
            {
                _model = model;
            }

            public MotorConfiguration DeviceConfiguration { get; set; }

            public string ActuatorName => DeviceConfiguration?.DeviceSettingsName;

            public string ActuatorGenericName => DeviceConfiguration?.DeviceSettingsGenericName;

            public string ActuatorFilter => DeviceConfiguration?.DeviceSettingsUnaliasedName;

            public DeviceUnitConverter UnitConverter => _model.UnitConverter;

            /// <summary>
            /// MotorLimits() is called on every read; its result is not kept.
            /// </summary>
            public AdvancedMotorLimits AdvancedMotorLimits => _model.MotorLimits();
        }
    }
}
