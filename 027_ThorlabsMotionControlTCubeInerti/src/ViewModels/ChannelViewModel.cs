/*
 * Drives one inertial motor channel from the UI. It exposes commands for zeroing, absolute moves,
 * stopping and stepped jogs, plus press-and-hold properties for continuous jogs, all acting on the
 * channel object looked up from the model at construction. Initialize must be called after
 * construction to set up the jog parameters and the connection state. After that, UpdateDisplay
 * feeds connection and status changes into the status and position-control view models and
 * re-raises CanMove and CanStop so bound buttons refresh. Before any jog starts, unsent
 * jog-setting edits are put to the user through CheckJogParamUpdates.
 */
namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using DeviceManagerUI;
    using DeviceManagerUI.Models;

    using DeviceManagerCLI;
    using Tools.WPF;
    using TCube.InertialMotorCLI;
    using Model;

    /// <summary>
    /// Provides the ViewModel for the Inertial Motor channel(s)
    /// </summary>

    #region ChannelViewModel

    public class ChannelViewModel : DeviceManagerUI.ViewModels.CommonDisplayViewModel
    {
        #region Private Data

        /// <summary>
        /// Looked up once from the model by channel number. Every move, jog and stop call goes to
        /// this object.
        /// </summary>
        readonly InertialMotorChannel _channel;
        readonly InertialMotorStatus.MotorChannels _channelNo;

        readonly InertialMotorStatusViewModel _status;
        readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
        readonly PositionControlViewModel _positionControlViewModel = new PositionControlViewModel();

        /// <summary>
        /// Set when a press-and-hold continuous jog starts and cleared when it is stopped. Both
        /// directions share it: while it is set, a press on either button starts nothing, and a
        /// release of either button stops the channel.
        /// </summary>
        private bool _isMouseDown;

        private ICommand _getZeroCommand;
        private ICommand _getStopCommand;
        private ICommand _getMoveToCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;

        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;
        private bool _isSelected;

        private string _stepRate;
        private string _stepAcceleration;
        private string _jogStep;

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand ClickZeroCommand
        {
            get { return _getZeroCommand ?? (_getZeroCommand = new RelayCommand(Zero)); }
        }

        public ICommand ClickMoveToCommand
        {
            get { return _getMoveToCommand ?? (_getMoveToCommand = new RelayCommand(MoveTo)); }
        }

        public ICommand ClickStopCommand
        {
            get { return _getStopCommand ?? (_getStopCommand = new RelayCommand(Stop)); }
        }
        public ICommand ClickJogBackCommand
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogBack)); }
        }

        public ICommand ClickJogForwardCommand
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
        }
        #endregion // Private Data

        public ChannelViewModel
            (
                ConnectionState connectionState,
                TCubeInertialMotorModel inertialMotor,
                InertialMotorStatus.MotorChannels channelNo,
                DisplayTypeEnum displayType
            )
                : base(connectionState, new ThorlabsInertialMotorSettingsFactory(), inertialMotor, displayType, inertialMotor.InertialMotor.DeviceID)
        {
            _channelNo = channelNo;
            _channel = inertialMotor[channelNo];

            // Starts out disconnected. Only UpdateDisplay switches it on, when it receives a
            // Connected state.
            _positionControlViewModel.Connected = false;

            _status = new InertialMotorStatusViewModel(_channelNo, ConnectionState);
        }

        public void Initialize(InertialMotorConfiguration inertialMotorConfiguration)
        {
            // Jog parameters must be initialised here before any jog, because both the jog methods
            // and the press properties read JogMode from them.
            _jogParamsViewModel.Initialize(_channel, inertialMotorConfiguration, new ThorlabsInertialMotorSettingsFactory());
            ConnectionState.SetState(_channel.GetConnectionState());
            // A null connection state skips the connection branch of UpdateDisplay. A fresh status
            // for this channel resets the status display and the move target.
            UpdateDisplay(null, new InertialMotorStatus(_channelNo));
        }

        public override void Uninitialize()
        {
            // Resets to the enum's default value, not to a state read from the device.
            ConnectionState.SetState(default(ThorlabsConnectionManager.ConnectionStates));
        }

        #region Public Properties

        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public int ChannelNo
        {
            get { return (int)_channelNo; }
        }

        public InertialMotorStatus.MotorChannels Channel
        {
            get { return _channelNo; }
        }

        /// <summary>
        /// Either argument may be null, and each non-null part is handled on its own. For example,
        /// (Connected, null) only updates the connection state and the buttons, while (null,
        /// status) only refreshes the status and the target.
        /// </summary>
        public void UpdateDisplay(ThorlabsConnectionManager.ConnectionStates? connectionState, InertialMotorStatus status)
        {
            if (connectionState != null)
            {
                _status.State.SetState((ThorlabsConnectionManager.ConnectionStates)connectionState);
                // Position control is enabled only for exactly Connected. Every other state
                // disables it.
                _positionControlViewModel.Connected = connectionState == ThorlabsConnectionManager.ConnectionStates.Connected;
                RaisePropertyChanged(() => CanMove);
                RaisePropertyChanged(() => CanStop);
            }

            if (status != null)
            {
                DeviceStatus.UpdateStatus(status);
                RaisePropertyChanged(() => CanMove);
                RaisePropertyChanged(() => CanStop);
                // Tracks CanMove after each status update, so a target can be entered only when
                // the channel reports it can move.
                PositionController.TargetEnabled = CanMove;
            }
        }

        #endregion // Public Properties

        #region Event Handlers

        /// <summary>
        /// Returns true when the caller may go ahead with a jog. If nothing is modified, there is
        /// no prompt. Yes sends the edited settings through the jog view model's set command and
        /// then proceeds. No proceeds with the settings already on the device. Cancel, or closing
        /// the dialog, blocks the jog.
        /// </summary>
        protected bool CheckJogParamUpdates()
        {
            if (_jogParamsViewModel != null)
            {
                if (_jogParamsViewModel.Modified)
                {
                    switch (MessageBox.Show("The jog settings have been modified but not downloaded to the device" + Environment.NewLine + "Do you wish to apply the updated settings, Yes or No", "Settings not updated", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk))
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
            }
            return true;
        }

        public void Zero()
        {
            if (_channel != null)
            {
                _channel.ZeroPosition();
            }
        }
        public void MoveTo()
        {
            if (_channel != null)
            {
                // Moves to whatever target is currently held by the position control, then closes
                // its popup.
                _channel.MoveAbsolutePosition(_positionControlViewModel.Target);
                PositionController.IsOpen = false;
            }
        }
        public bool CanMove
        {
            get { return _channel.CanMove; }
        }
        public void Stop()
        {
            if (_channel != null)
            {
                // StopButtonPressed below is still called when there is no channel.
                _channel.Stop(0);
            }
            StopButtonPressed();
        }
        public bool CanStop
        {
            // Stop is enabled only while the channel reports it is moving.
            get { return _channel.IsMoving; }
        }
        public ExtJogParamsViewModel JogParameters
        {
            get { return _jogParamsViewModel; }
        }
        public bool ReverseButtonPressed
        {
            get { return _jogReverseButtonPressed; }
            set
            {
                // The previous value is captured so that setting the same value again neither
                // starts nor stops anything.
                bool state = _jogReverseButtonPressed;
                _jogReverseButtonPressed = value;
                RaisePropertyChanged(() => ReverseButtonPressed);

                // Press-and-hold jogging applies only in continuous mode; a cancelled jog-settings
                // prompt blocks the start only, so a release always stops.
                if ((_jogParamsViewModel.JogMode == InertialMotorJogMode.Continuous) && (value == false || CheckJogParamUpdates()) && (state != value))
                {
                    // Pressing while the device is busy, or while another press-and-hold jog is
                    // running, only updates the property. For example, press gives true from
                    // false, so JogBack runs and the flag is set; the later release gives false
                    // while the flag is set, so Stop(0) runs and the flag is cleared.
                    if (value == true && IsBusy == false && _isMouseDown == false)
                    {
                        _isMouseDown = true;
                        _channel.JogBack();
                    }
                    if (value == false && _isMouseDown == true)
                    {
                        _isMouseDown = false;
                        _channel.Stop(0);
                    }
                }
            }
        }
        public bool ForwardButtonPressed
        {
            get { return _jogForwardButtonPressed; }
            set
            {
                bool state = _jogForwardButtonPressed;
                _jogForwardButtonPressed = value;
                RaisePropertyChanged(() => ForwardButtonPressed);

                // Mirrors ReverseButtonPressed for the forward direction and shares the same
                // _isMouseDown flag.
                if ((_jogParamsViewModel.JogMode == InertialMotorJogMode.Continuous) && (value == false || CheckJogParamUpdates()) && (state != value))
                {
                    if (value == true && IsBusy == false && _isMouseDown == false)
                    {
                        _isMouseDown = true;
                        _channel.JogForward();
                    }
                    if (value == false && _isMouseDown == true)
                    {
                        _isMouseDown = false;
                        _channel.Stop(0);
                    }
                }
            }
        }

        /// <summary>
        /// Command path for a single stepped jog. The jog-settings prompt runs before the mode
        /// check, so it can appear even in continuous mode, where this method then does nothing.
        /// Continuous jogs go through the press properties instead.
        /// </summary>
        public void JogBack()
        {
            if ((CanMove || ReverseButtonPressed) && (CheckJogParamUpdates()))
            {
                if (_jogParamsViewModel.JogMode == InertialMotorJogMode.Stepped)
                {
                    _channel.JogBack();
                }
            }
        }
        /// <summary>
        /// Forward counterpart of JogBack, with the same prompt and stepped-only behaviour.
        /// </summary>
        public void JogForward()
        {
            if ((CanMove || ForwardButtonPressed) && (CheckJogParamUpdates()))
            {
                if (_jogParamsViewModel.JogMode == InertialMotorJogMode.Stepped)
                {
                    _channel.JogForward();
                }
            }
        }

        public string StepRate
        {
            get { return _stepRate; }
            set
            {
                _stepRate = value;
                RaisePropertyChanged(() => StepRate);
            }
        }

        public string StepAcceleration
        {
            get { return _stepAcceleration; }
            set
            {
                _stepAcceleration = value;
                RaisePropertyChanged(() => StepAcceleration);
            }
        }

        public string JogStep
        {
            get { return _jogStep; }
            set
            {
                _jogStep = value;
                RaisePropertyChanged(() => JogStep);
            }
        }

        protected override void RefreshConfiguration()
        {
        }

        protected override void RefreshDisplay()
        {
        }

        protected override void UpdateStatusDisplay()
        {
        }

        #endregion Event Handlers

        #region Public Properties
        /// <summary>
        /// The same instance whose Connected and TargetEnabled UpdateDisplay sets, and whose Target
        /// MoveTo reads.
        /// </summary>
        public PositionControlViewModel PositionController
        {
            get { return _positionControlViewModel; }
        }

        public InertialMotorStatusViewModel DeviceStatus
        {
            get { return _status; }
        }

        #endregion //Public Properties
    }
    #endregion // ChannelViewModel

}
