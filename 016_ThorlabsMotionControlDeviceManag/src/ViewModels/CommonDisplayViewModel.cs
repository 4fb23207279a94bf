using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// The abstract base class for the common display.
    /// </summary>
    public abstract class CommonDisplayViewModel : ObservableObject
    {
        #region Private fields

        /// <summary>
        /// The device model.
        /// </summary>
        private readonly GenericDeviceModel _deviceModel;

        /// <summary>
        /// The settings factory
        /// </summary>
        protected readonly DeviceSettingsFactory _deviceSettingsFactory;
        
        /// <summary>
        /// The gets a value indicating whether this instance is busy.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// The is connected
        /// </summary>
        private bool _isConnected;


        /// <summary>
        /// The reset visibility
        /// </summary>
        private bool _resetVisibility;
        
        /// <summary>
        /// The status text
        /// </summary>
        private string _statusText;

        /// <summary>
        /// The device title.
        /// </summary>
        private string _deviceTitle;

        /// <summary>
        /// The channel.
        /// </summary>
        private readonly int _channel;

        /// <summary>
        /// The connection text.
        /// </summary>
        private string _connectionText;

        /// <summary>
        /// Built once in the constructor from the device type, ID and optional channel.
        /// </summary>
        private readonly DeviceReferenceViewModel _deviceReference;

        #endregion

        /// <summary>
        /// Gets or sets the base device configuration.
        /// </summary>
        /// <value>
        /// The base device configuration.
        /// </value>
        protected DeviceConfiguration BaseDeviceConfiguration { get; private set; }

        /// <summary>
        /// Called when the device configuration changed.
        /// </summary>
        protected abstract void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID);


        /// <summary>
        /// Updates the status text and colours
        /// </summary>
        protected abstract void UpdateStatusDisplay();

        /// <summary>
        /// Refresh the adjustable device configuration ui with existing device configuration values.
        /// </summary>
        protected abstract void RefreshConfiguration();

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        protected abstract void RefreshDisplay();


        #region Public events

        /// <summary>
        /// Raised only through SetSettingsUpdated, never from device callbacks here.
        /// </summary>
        public event EventHandler SettingsUpdated;
        public event EventHandler DeviceStopActivated;

        public event EventHandler<ErrorUpdateBaseEventArgs> DeviceErrorUpdate;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonDisplayViewModel"/> class.
        /// </summary>
        /// <param name="channel">The channel.</param>
        protected CommonDisplayViewModel(ConnectionState connectionState, DeviceSettingsFactory deviceSettingsFactory, GenericDeviceModel deviceModel, DisplayTypeEnum displayType, string deviceID, short? channel = null)
        {
            ConnectionState = connectionState;
            _deviceSettingsFactory = deviceSettingsFactory;
            _deviceModel = deviceModel;
            DisplayType = displayType;
            // No channel means channel 1 for matching settings updates, while the reference is
            // still built without a channel.
            _channel = channel ?? 1;
            // The ushort cast keeps only the low 16 bits of DeviceTypeNo.
            _deviceReference = DeviceReferenceViewModel.GetDeviceReferenceViewModel(channel != null ? new DeviceReference((ushort)deviceModel.DeviceTypeNo, deviceID, channel.Value) : new DeviceReference((ushort)deviceModel.DeviceTypeNo, deviceID), true);
            _resetVisibility = false;
        }

        /// <summary>
        /// Gets or sets the device title.
        /// </summary>
        /// <value>
        /// The device title.
        /// </value>
        public string DeviceTitle 
        { 
            get 
            {
                if (string.IsNullOrEmpty(_deviceTitle))
                {
                    // Cached on first read; a null or empty controller name is fetched again on
                    // each read.
                    return _deviceTitle = _deviceModel.Controller.DeviceName;
                }
                return _deviceTitle;
            } 
        }

        /// <summary>
        /// Gets a value indicating whether this instance is simulation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is simulation; otherwise, <c>false</c>.
        /// </value>
        public bool IsSimulation => _deviceModel.BaseDevice.IsSimulation;

        /// <summary>
        /// Gets the device information.
        /// </summary>
        public DeviceInfo DeviceInfo => _deviceModel.BaseDevice.GetDeviceInfo();

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        public ConnectionState ConnectionState { get; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        protected void InitializeBase(DeviceConfiguration deviceConfiguration)
        {
            BaseDeviceConfiguration = deviceConfiguration;

            // Shown immediately so the panel has text before the first connection event arrives.
            ConnectionText = ConnectionState.ConnectedText;

            // Every handler added here must be removed in Uninitialize, or the device keeps this
            // view model alive and keeps calling it.
            _deviceModel.Controller.DeviceErrorUpdate += DeviceErrorUpdateHandler;
            _deviceModel.Controller.ConnectionStateChanged += OnConnectionStateChanged;
            _deviceModel.BaseDevice.SettingsUpdate += OnSettingsUpdate;

            // Only a device that is already connected is polled here; later connections start
            // polling in OnConnectionStateChanged.
            if (_deviceModel.BaseDevice.IsConnected)
            {
                _deviceModel.FetchDeviceInfo();
                // Polling interval of 250, the same value used after a reconnect.
                _deviceModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }
        }

        /// <summary>
        /// Uninitializes this instance.
        /// </summary>
        public virtual void Uninitialize()
        {
            _deviceModel.Controller.DeviceErrorUpdate -= DeviceErrorUpdateHandler;
            _deviceModel.Controller.ConnectionStateChanged -= OnConnectionStateChanged;
            _deviceModel.BaseDevice.SettingsUpdate -= OnSettingsUpdate;
        }

        /// <summary>
        /// Called when the connection manager's connection state changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ThorlabsConnectionManager.ConnectionStateChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnConnectionStateChanged(object sender, ThorlabsConnectionManager.ConnectionStateChangedEventArgs e)
        {
            // Touches bound properties, so it runs on the UI thread when an application dispatcher
            // exists.
            void UpdateConnectionState()
            {
                // State is set before the status display refreshes so the display reads the new
                // state.
                ConnectionState.SetState(e.ConnectionState, e.ConnectingSeconds);

                UpdateStatusDisplay();

                if (_deviceModel.BaseDevice.IsConnected)
                {
                    _deviceModel.FetchDeviceInfo();
                }

                if (_deviceModel.BaseDevice.IsConnected)
                {
                    // Configuration is refreshed before polling starts and before the display
                    // refresh that follows.
                    RefreshConfiguration();
                    _deviceModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                }
                
                RefreshDisplay();
            }

            // With no Application, as in tests or hosting without WPF, the update runs inline on
            // the calling thread.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                UpdateConnectionState();
            }
            else
            {
                // Queued asynchronously, so the caller does not wait and later events may be
                // processed first.
                Application.Current.Dispatcher.BeginInvoke(new Action(UpdateConnectionState));
            }
        }

        #region Base device methods

        /// <summary>
        /// Called when en event has been raised that device settings have been updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SettingsUpdateEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSettingsUpdate(object sender, SettingsUpdateEventArgs e)
        {
            // Updates for other channels of the same device are ignored.
            if (e.Channel == _channel)
            {
                EventLogManager.DefaultLogger.RecordInfo(DeviceID, "Settings Updated",new System.Collections.Generic.Dictionary<string, object>() { { "ID", e.SettingsID.GetStringValue() }, {"Channel", e.Channel }});

                // Before InitializeBase there is no configuration, so updates are logged but not
                // applied.
                if (BaseDeviceConfiguration != null)
                {
                  
                        // A fresh settings object is read from the device for this section only,
                        // then passed to actors and the UI in that order.
                        var deviceSettings = _deviceSettingsFactory.GetSettings(BaseDeviceConfiguration);
                        _deviceModel.BaseDevice.GetSettingsByID(deviceSettings, e.SettingsID);
                        _deviceModel.BaseDevice.UpdateActors(deviceSettings, e.SettingsID);
                        UpdateUI(deviceSettings, e.SettingsID);

                }
            }

        }

        #endregion

        protected virtual void DeviceErrorUpdateHandler(object sender, ErrorUpdateBaseEventArgs errorUpdateEventArgs)
        {
            // Re-raised with this view model as sender so listeners need not know the controller.
            DeviceErrorUpdate?.Invoke(this, errorUpdateEventArgs);
        }

        public void SetSettingsUpdated()
        {
            SettingsUpdated?.Invoke(this, null);
        }

        protected void StopButtonPressed()
        {
            DeviceStopActivated?.Invoke(this, null);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the connection text.
        /// </summary>
        /// <value>
        /// The connection text.
        /// </value>
        public string ConnectionText
        {
            get => _connectionText;
            set
            {
                _connectionText = value;
                RaisePropertyChanged(() => ConnectionText);
            }
        }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        /// <value>
        /// The status text.
        /// </value>
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                RaisePropertyChanged(() => StatusText);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CommonDisplayViewModel"/> is busy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged(() => IsBusy);
                }
            }
        }

        /// <summary>
        /// Handles the keyboard events.
        /// </summary>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        /// <param name="down">if set to <c>true</c> [down].</param>
        public virtual void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        [Bindable(true)]
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    RaisePropertyChanged(() => IsConnected);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [reset visibility].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [reset visibility]; otherwise, <c>false</c>.
        /// </value>
        public bool ResetVisibility
        {
            get => _resetVisibility;
            set
            {
                if (_resetVisibility != value)
                {
                    _resetVisibility = value;
                    RaisePropertyChanged(() => ResetVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        /// <value>
        /// The type of the display.
        /// </value>
        public DisplayTypeEnum DisplayType { get; set; }

        public DeviceReferenceViewModel DeviceReference => _deviceReference;

        /// <summary>
        /// Both values come from the device reference created in the constructor, not from the live
        /// device.
        /// </summary>
        public string SerialNumber => _deviceReference.SerialNo;

        public string DeviceID => _deviceReference.Device.Fullname;

        public void PopulateHidInputs()
        {
            // Keyed by the full device name, the same value exposed as DeviceID.
            _deviceModel.PopulateHidInputs(_deviceReference.Device.Fullname);
        }

        public void RemoveHidInputs()
        {
            _deviceModel.RemoveHidInputs();
        }

        #endregion
    }
}
