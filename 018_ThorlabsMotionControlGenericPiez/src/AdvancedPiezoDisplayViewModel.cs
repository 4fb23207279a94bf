/*
 * Abstract WPF view model base for piezo controller panels. It ties button commands and jog
 * press-and-release state to a GenericPiezoModel, and turns device status into a readiness flag
 * that gates target setting. Derived classes pass in the status and target-control view models,
 * may swap in their own jog-parameter view model through CreateNewJogParams, and then call
 * InitializeBase with the configuration. They also supply AttachToSettings, UpdateSettings and
 * UpdateControlMode. Uninitialize stops polling and drops the model reference, so the instance is
 * not reused afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public abstract class AdvancedPiezoDisplayViewModel : CommonDisplayViewModel
    {
        #region Private Fields

        /// <summary>
        /// InitializeBase calls Initialize on whichever instance is held here, so a derived class
        /// must call CreateNewJogParams before InitializeBase.
        /// </summary>
        private ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel(); // Concrete device support is expected to add a sub-class that inherits from ExtJogParamsViewModel

        private bool _isReady;

        /// <summary>
        /// Last pressed state of each jog button, which lets the setters react only to a real press
        /// or release.
        /// </summary>
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;
        private string _model;

        private GenericPiezoModel _piezoModel;
        private PiezoConfiguration _deviceConfiguration;

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first read and cached in the backing field below, so every
        /// binding gets the same instance.
        /// </summary>
        public ICommand ClickSetZeroCommand => _getSetZeroCommand ??
                                               (_getSetZeroCommand = new RelayCommand(SetZero));

        /// <summary>
        /// The command is enabled only while IsReady is true, through CanSetVoltage.
        /// </summary>
        public ICommand ClickSetVoltageCommand => _getSetVoltageCommand ??
                                                  (_getSetVoltageCommand =
                                                      new RelayCommand(SetVoltage, CanSetVoltage));

        /// <summary>
        /// These commands take one jog step per click, separate from the press-and-hold jogging
        /// driven by ReverseButtonPressed and ForwardButtonPressed.
        /// </summary>
        public ICommand ClickJogBackCommand => _getJogBackCommand ??
                                                  (_getJogBackCommand =
                                                      new RelayCommand(JogBack));
        public ICommand ClickJogForwardCommand => _getJogForwardCommand ??
                                                (_getJogForwardCommand =
                                                    new RelayCommand(JogForward));

        public ICommand ClickIdentifyCommand => _getIdentifyCommand ??
                                                (_getIdentifyCommand = new RelayCommand(IdentifyDevice));

        public ICommand ClickEnableCommand => _getEnableCommand ??
                                              (_getEnableCommand = new RelayCommand(EnableDevice));

        public ICommand ClickDisableCommand => _getDisableCommand ??
                                               (_getDisableCommand = new RelayCommand(DisableDevice));

        #endregion

        private ICommand _getSetZeroCommand;
        private ICommand _getSetVoltageCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;

        /// <summary>
        /// A fresh ConnectionState is created for the base class. SettingsOptions starts as a
        /// default object and is replaced in InitializeBase once a connected device reports its own
        /// options.
        /// </summary>
        protected AdvancedPiezoDisplayViewModel(DeviceSettingsFactory deviceSettingsFactory,
            GenericPiezoModel piezoModel,
            DisplayTypeEnum displayType,
            PiezoStatusViewModel statusViewModel,
            TargetControlBaseViewModel targetControlViewModel,
            string deviceID, short? channel = null)
            : base(new ConnectionState(), deviceSettingsFactory, piezoModel, displayType, deviceID, channel)
        {
            _piezoModel = piezoModel;
            TargetControllerBase = targetControlViewModel;
            DeviceStatus = statusViewModel;
            SettingsOptions = new PiezoSettingsOptions();
            DisplayType = displayType;
        }

        protected abstract void UpdateSettings(DeviceSettings deviceSettings);

        /// <summary>
        /// Permit displays to chance status on control mode change. In open loop this will amend
        /// enable/disable status of conrol displays.
        /// </summary>
        /// <param name="mode">The mode to update the display to</param>
        protected abstract void UpdateControlMode(PiezoControlModeTypes mode);

        /// <summary>
        /// Replaces the jog parameters view model with a new instance of the given type.
        /// </summary>
        protected void CreateNewJogParams<T>() where T: ExtJogParamsViewModel, new()
        {
            // The previous instance and any unsent edits it held are discarded.
            this._jogParamsViewModel = new T();
        }

        /// <summary>
        /// Model is first taken from the default options, and again from the device's options if it
        /// is connected. Jog parameters are initialised before base.InitializeBase, and connection
        /// state and status bits are set before polling starts. The device branch fetches info
        /// first and then starts polling at the default interval.
        /// </summary>
        protected void InitializeBase(PiezoConfiguration piezoConfiguration)
        {
            Model = SettingsOptions.Model();
            _deviceConfiguration = piezoConfiguration;
            // This is only the initial text; UpdateStatusDisplay later replaces it with
            // "Unplugged" or the connection state's text.
            ConnectionText = _piezoModel.IsConnected ? "Yes" : "No";

            _jogParamsViewModel.Initialize(_piezoModel, _deviceConfiguration, _deviceSettingsFactory);

            base.InitializeBase(_deviceConfiguration);

            ConnectionState.SetState(_piezoModel.GetConnectionState());

            RefreshDisplay();

            UpdateStatusBitsDisplay(_piezoModel.Status);
            if (_piezoModel.Device.IsConnected)
            {
                _piezoModel.FetchDeviceInfo();
                _piezoModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                SettingsOptions = _piezoModel.GetSettingsOptions();
                Model = SettingsOptions.Model();
            }
        }

        /// <summary>
        /// Disconnect sets _piezoModel to null, so after this the handlers that use ?. or a null
        /// check do nothing.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            Disconnect();
        }

        protected override void RefreshDisplay()
        {
            _jogParamsViewModel.RefreshDisplay();
        }

        /// <summary>
        /// Returns whether a jog may go ahead. It returns true straight away when nothing is
        /// modified. If there are unsent edits, Yes sends them through the jog view model's set
        /// command and returns true, No returns true without sending, and Cancel or closing the
        /// dialog returns false.
        /// </summary>
        protected bool CheckJogParamUpdates()
        {
            //Check for updated jogParams
            if (_jogParamsViewModel != null && _jogParamsViewModel.Modified)
            {
                switch (MessageBox.Show("The jog settings have been modified but not downloaded to the device" +
                    Environment.NewLine +
                    "Do you wish to apply the updated settings, Yes or No",
                    "Settings not updated",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Asterisk))
                {
                    case MessageBoxResult.Yes:
                        _jogParamsViewModel.ClickSetCommand.Execute(null);
                        return true;

                    case MessageBoxResult.No:
                        return true;

                    case MessageBoxResult.Cancel:
                        return false;
                default:
                        return false;
                }
            }

            return true;//continue with send.
        }

        /// <summary>
        /// DisplayOutputBase is only assigned by derived classes, so it must be set before this
        /// runs. The reset control is shown only while disconnected.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;

            ConnectionText = _piezoModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;

            StatusText = "IsReady";

            DisplayOutputBase.UpdateDisplay();
        }

        /// <summary>
        /// The order matters: the model gets the settings first (persist decides whether they are
        /// stored), then the jog display refreshes, the base is told settings changed, and last the
        /// derived class reacts through UpdateSettings.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            //Pass along the settings. 
            _piezoModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();

            // Call abstract method so derived class can use the new settings
            UpdateSettings(settings);
        }

        /// <summary>
        /// The device is ready only when neither busy nor zeroing. For example, IsBusy false with
        /// IsZeroing true gives IsReady false, which also disables target entry. The loop mode
        /// shown follows IsClosedLoop.
        /// </summary>
        protected virtual void UpdateStatusBitsDisplay(IPiezoStatus status)
        {
            DeviceStatus.UpdateStatus(status);
            UpdateControlMode(status.IsClosedLoop ? PiezoControlModeTypes.CloseLoop : PiezoControlModeTypes.OpenLoop);
            IsReady = !(IsBusy || DeviceStatus.IsZeroing);

            TargetControllerBase.TargetEnabled = IsReady;
        }

        public ExtJogParamsViewModel JogParameters => _jogParamsViewModel;

        public PiezoConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// Property-changed is raised on every set, even when the value is unchanged.
        /// </summary>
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

        public string Model
        {
            get => _model;
            set
            {
                _model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        /// <summary>
        /// Polling is stopped before the reference is cleared, because StopPolling is called
        /// through it.
        /// </summary>
        protected virtual void Disconnect()
        {
            _piezoModel.StopPolling();
            _piezoModel = null;
        }

        /// <summary>
        /// Settings are reattached only when the device is connected and its settings finish
        /// loading within the timeout. They are applied with persist set to false.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_piezoModel.Device.IsConnected && _piezoModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _piezoModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        protected abstract DeviceSettings AttachToSettings(string serialNo);

        #region ICommands

        internal void IdentifyDevice()
        {
            _piezoModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _piezoModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            _piezoModel.DisableDevice();
        }

        protected virtual void SetZero()
        {
            _piezoModel?.SetZero();
        }


        /// <summary>
        /// Target is read as volts, percent of travel or position, depending on the target
        /// control's mode; any other mode sends nothing. The target editor is closed even when no
        /// model is present.
        /// </summary>
        protected virtual void SetVoltage()
        {
            if (_piezoModel != null)
            {
                switch (TargetControllerBase.Mode)
                {
                    case ControlDisplayModes.Voltage:
                        _piezoModel.SetOutputVoltage(TargetControllerBase.Target);
                        break;
                    case ControlDisplayModes.PercentageTravel:
                        _piezoModel.SetPercentageTravel(TargetControllerBase.Target);
                        break;
                    case ControlDisplayModes.Position:
                        _piezoModel.SetPosition(TargetControllerBase.Target);
                        break;
                }
            }

            TargetControllerBase.IsOpen = false;
        }

        private bool CanSetVoltage()
        {
            return IsReady;
        }

        //Stepping back and forward
        public bool ReverseButtonPressed
        {
            get => _jogReverseButtonPressed;
            set
            {
                // Comparing with the previous value means setting the same value twice neither
                // jogs nor stops again.
                var past = _jogReverseButtonPressed;

                _jogReverseButtonPressed = value;
                RaisePropertyChanged(() => ReverseButtonPressed);

                if (past != value)
                {
                    // A press may prompt about unsent jog settings; unless cancelled, it takes one
                    // jog step and then starts continuous jogging in the current target mode. A
                    // release stops jogging.
                    if (value == true)
                    {
                        if (CheckJogParamUpdates())
                        {
                            _piezoModel.JogBack();
                            _piezoModel.StartJogging(ControlSettings.PiezoJogDirection.Backward, TargetControllerBase.Mode);
                        }
                    }
                    else
                    {
                        _piezoModel.StopJogging();
                    }
                }
            }
        }

        public bool ForwardButtonPressed
        {
            get => _jogForwardButtonPressed;
            set
            {
                var past = _jogForwardButtonPressed;

                _jogForwardButtonPressed = value;
                RaisePropertyChanged(() => ForwardButtonPressed);

                if (past != value)
                {
                    // A press may prompt about unsent jog settings; unless cancelled, it takes one
                    // jog step and then starts continuous jogging in the current target mode. A
                    // release stops jogging.
                    if (value == true)
                    {
                        if (CheckJogParamUpdates())
                        {
                            _piezoModel.JogForward();
                            _piezoModel.StartJogging(ControlSettings.PiezoJogDirection.Forward, TargetControllerBase.Mode);
                        }
                    }
                    else
                    {
                        _piezoModel.StopJogging();

                    }
                }
            }
        }

        /// <summary>
        /// A single jog step, taken only if CheckJogParamUpdates allows it.
        /// </summary>
        private void JogBack()
        {
            if (CheckJogParamUpdates())
            {
                _piezoModel.JogBack();
            }
        }

        private void JogForward()
        {
            if (CheckJogParamUpdates())
            {
                _piezoModel.JogForward();
            }

        }
        #endregion

        /// <summary>
        /// Common ViewModel enabling the control of the current output of the controller
        /// </summary>
        protected TargetControlBaseViewModel TargetControllerBase { get; }


        /// <summary>
        /// Common ViewModel used to update the display with the device status
        /// </summary>
        protected DisplayOutputBaseViewModel DisplayOutputBase { get; set; }


        /// <summary>
        /// A ViewModel providing updates to the physical controller dependant configuration
        /// </summary>
        public PiezoStatusViewModel DeviceStatus { get; }

        /// <summary>
        /// Replaced in InitializeBase with the device's own options when it is connected.
        /// </summary>
        public PiezoSettingsOptions SettingsOptions { get; set; }
    }
}
