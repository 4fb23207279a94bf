/*
 * Drives one paddle of a polarizer: homing, moving to a target, enabling or disabling the paddle,
 * stopping, and jogging from press-and-hold buttons. Commands and button properties call
 * PolarizerModel with this view model's paddle. Status comes in through UpdateDisplay, and
 * together with CanMove it decides whether the move target can be edited. Jogging is a three-state
 * machine shared by the UI thread and a one-shot thread-pool timer under _jogLock. A press starts
 * the timer, and a release before it fires sends one jog step. If the timer fires while the button
 * is still held, it starts continuous motion, which the release then stops. Initialize must run
 * after construction so the jog parameters and position controller have the model.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;
using ThorlabsPolarizerSettings = Thorlabs.MotionControl.PolarizerCLI.ThorlabsPolarizerSettings;
using ThorlabsPolarizerSettingsFactory = Thorlabs.MotionControl.PolarizerCLI.ThorlabsPolarizerSettingsFactory;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class PaddleViewModel : CommonDisplayViewModel
    {
        private enum JoggingDirection
        {
            Forward = 0,
            Reverse = 1
        }

        private enum JoggingState
        {
            Inactive = 0, // should not be jogging or waiting.
            TimerPhase,   // timer is active. not yet jogging
            JoggingPhase  // timer is in-active jogging is in-progress
        }

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand ClickHomeCommand
        {
            get { return _getHomeCommand ?? (_getHomeCommand = new RelayCommand(Home)); }
        }
        
        public ICommand ClickMoveToCommand
        {
            get { return _getMoveToCommand ?? (_getMoveToCommand = new RelayCommand(MoveTo)); }
        }

        public ICommand ClickToggleEnabledCommand
        {
            get { return _getToggleEnabledCommand ?? (_getToggleEnabledCommand = new RelayCommand(ToggleEnabled)); }
        }

        private PolarizerModel _polarizerModel;

        private readonly PositionControlViewModel _positionControlViewModel = new PositionControlViewModel();

        private readonly ExtJogParamsViewModel _jogParamsViewModel;
        private readonly PolarizerStatusViewModel _status;

        private PolarizerPaddles _paddle;

        /// <summary>
        /// Hold time in milliseconds before continuous motion starts, read once at construction:
        /// KeyboardDelay runs from 0 to 3, so 1 gives (1 + 1) * 250 = 500 ms, and the range is 250
        /// to 1000 ms.
        /// </summary>
        private int _mouseDelay = (SystemParameters.KeyboardDelay + 1) * 250;

        private ICommand _getHomeCommand;
        private ICommand _getMoveToCommand;

        private ICommand _getToggleEnabledCommand;

        private bool _canMove;
        
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;

        /// <summary>
        /// Shared by the button handlers and the timer callback: a press moves it from Inactive to
        /// TimerPhase, the timer moves it to JoggingPhase, and a release returns it to Inactive.
        /// </summary>
        private JoggingState _joggingState;
        /// <summary>
        /// Non-null only during TimerPhase; whichever of the timer callback or the release path
        /// ends that phase disposes the timer and clears the field.
        /// </summary>
        private Timer _jogTimer;
        private readonly object _jogLock = new object();

        public PaddleViewModel(ConnectionState connectionState, PolarizerModel polarizerModel, PolarizerPaddles paddle, DisplayTypeEnum displayType)
            : base(connectionState, new ThorlabsPolarizerSettingsFactory(), polarizerModel, displayType, polarizerModel.Polarizer.DeviceID)
        {
            _jogParamsViewModel = new ExtJogParamsViewModel();
            _polarizerModel = polarizerModel;
            _status = new PolarizerStatusViewModel(connectionState);
            _paddle = paddle;
            Paddle = (int)paddle;
            // Turns paddle numbers 1, 2 and 3 into bit values 1, 2 and 4, which ToggleEnabled uses
            // to address this paddle in the enabled-paddles mask.
            PaddleFlag = (PolarizerPaddleFlags)(1 << (Paddle - 1));
        }

        public void Initialize(PolarizerConfiguration polarizerConfiguration)
        {
            // Both child view models need the model before the first status is shown below.
            _jogParamsViewModel.Initialize(_polarizerModel, _paddle, polarizerConfiguration, new ThorlabsPolarizerSettingsFactory());
            _positionControlViewModel.Initialize(_polarizerModel);

            // Copies the model's connection state before the first status update.
            ConnectionState.SetState(_polarizerModel.GetConnectionState());

            // A null connection state leaves PositionController.Connected unchanged, so only the
            // paddle status is shown here.
            UpdateDisplay(null, _polarizerModel.Polarizer.Status(_paddle));
        }

        public override void Uninitialize()
        {
            ConnectionState.SetState(ThorlabsConnectionManager.ConnectionStates.None);
        }

        public void UpdatePaddle(DeviceSettingsSectionIDs settingsID)
        {
            // Only a change to the polarizer settings section refreshes the jog parameters; other
            // sections are ignored.
            if (settingsID == DeviceSettingsSectionIDs.PolarizerSettings)
            {
                JogParameters.RefreshParameters();
            }
        }

        public int Paddle { get; private set; }

        public PolarizerPaddleFlags PaddleFlag { get; private set; }

        public void Home()
        {
            _polarizerModel.Polarizer.Home(_paddle);
        }

        public void MoveTo()
        {
            if (CanMove)
            {
                _polarizerModel.Polarizer.MoveTo(_positionControlViewModel.Target, _paddle);
                // Closes the position popup after sending the move; when CanMove is false, nothing
                // is sent and the popup stays open.
                PositionController.IsOpen = false;
            }
        }

        public PolarizerStatusViewModel DeviceStatus
        {
            get { return _status; }
        }

        public bool CanMove
        {
            get { return _canMove; }
            set
            {
                _canMove = value;
                RaisePropertyChanged(() => CanMove);
                // The target can be edited only when moves are allowed and the paddle is enabled;
                // UpdateStatusDisplay computes the same value.
                PositionController.TargetEnabled = value && DeviceStatus.IsEnabled;
            }
        }

        public PositionControlViewModel PositionController
        {
            get { return _positionControlViewModel; }
        }

        public ExtJogParamsViewModel JogParameters
        {
            get { return _jogParamsViewModel; }
        }

        public void ToggleEnabled()
        {
            if (CanMove)
            {
                // Flips this paddle's bit in the model's settings and then sends the whole enabled
                // mask, so the other paddles keep their current state.
                var enabled = _status.IsEnabled;
                var settings = _polarizerModel.PolarizerDeviceSettings;
                if (settings != null)
                {
                    settings.Paddles.SetPaddleState(PaddleFlag, !enabled);
                    _polarizerModel.Polarizer.SetEnabledPaddles(settings.Paddles.EnabledPaddles);
                }
            }
        }

        public void Stop()
        {
            // Stops only when this paddle reports motion; the Stop call itself takes no paddle
            // argument.
            if (_polarizerModel.Polarizer.Status(_paddle).IsInMotion)
            {
                _polarizerModel.Polarizer.Stop();
            }
        }

         /// <summary>
         /// Sends a single jog step, and does nothing while CanMove is false.
         /// </summary>
         private void JogBack()
         {
             if (CanMove)
             {
                 _polarizerModel.JogBack(_paddle);
             }
         }

        private void JogForward()
        {
            if (CanMove)
            {
                _polarizerModel.JogForward(_paddle);
            }
        }

        private void ActionJogStartEvent(JoggingDirection direction)
        {
            switch (_joggingState)
            {
                case JoggingState.Inactive:
                    // Press path: enters TimerPhase and arms a timer that fires once after
                    // _mouseDelay, because the period of -1 disables repeats.
                    lock (_jogLock)
                    {
                        // start the jogging timer
                        _joggingState = JoggingState.TimerPhase;

                        _jogTimer = new Timer((dir) =>
                        {
                            // This runs on a thread-pool thread, under the lock a release also
                            // takes. A release that came first has left TimerPhase and disposed
                            // the timer; otherwise it re-enters with the state still TimerPhase,
                            // so it starts continuous motion.
                            lock (_jogLock)
                            {
                                if (_joggingState != JoggingState.TimerPhase)
                                {
                                    return;
                                }
                                this.ActionJogStartEvent((JoggingDirection)dir);
                                // The timer has fired its only time, so it is disposed and the
                                // field cleared here, which leaves nothing for the release path to
                                // dispose.
                                _jogTimer.Dispose();
                                _jogTimer = null;
                            }
                        }, direction, _mouseDelay, -1); // the call back function is called after the delay.                                
                    }
                    return;

                // Reached from the timer callback, which already holds _jogLock while the state
                // changes and continuous motion starts.
                case JoggingState.TimerPhase:
                {
                    // start jogging    
                    _joggingState = JoggingState.JoggingPhase;

                    if (direction == JoggingDirection.Forward)
                    {
                        _polarizerModel.MoveContinuousForward(_paddle);
                    }
                    else
                    {
                        _polarizerModel.MoveContinuousBack(_paddle);
                    }
                }
                    break;
                case JoggingState.JoggingPhase:
                    // jogging already in progress. do nothing.
                    break;
            }
        }

        /// <summary>
        /// Release path: a release in TimerPhase was a short click and becomes one jog step, and a
        /// release in JoggingPhase stops continuous motion. In Inactive nothing happens, for
        /// example on a release after a press that was ignored because the device was busy.
        /// </summary>
        private void ActionJogStopEvenet(JoggingDirection direction)
        {
            lock (_jogLock)
            {
                switch (_joggingState)
                {
                    case JoggingState.TimerPhase:
                    {
                        // stop the jogging timer ( < jogging delay of mousedown )
                        if (_jogTimer != null)
                        {
                            _jogTimer.Dispose();
                            _jogTimer = null;
                        }

                        // trigger a step jog ( this is jog mode request for a single step )
                        _joggingState = JoggingState.Inactive;
                        if (direction == JoggingDirection.Forward)
                        {
                            _polarizerModel.JogForward(_paddle);
                        }
                        else
                        {
                            _polarizerModel.JogBack(_paddle);
                        }
                        break;
                    }
                    case JoggingState.JoggingPhase:
                    {
                        _joggingState = JoggingState.Inactive;
                        _polarizerModel.MoveContinuousStop(_paddle);
                        break;
                    }
                }
            }
        }

        public bool ReverseButtonPressed
        {
            get { return this._jogReverseButtonPressed; }
            set
            {
                bool oldValue = _jogReverseButtonPressed;
                _jogReverseButtonPressed = value;
                RaisePropertyChanged(() => this.ReverseButtonPressed);

                if (oldValue != value)
                {
                    // Only a change of value acts: a press starts jogging unless the device is
                    // busy, and a release always goes to the stop handler.
                    if (value && (IsBusy == false))
                    {
                        ActionJogStartEvent(JoggingDirection.Reverse);
                    }
                    else if (value == false)
                    {
                        ActionJogStopEvenet(JoggingDirection.Reverse);
                    }
                }
            }
        }

        public bool ForwardButtonPressed
        {
            get { return this._jogForwardButtonPressed; }
            set
            {
                bool oldValue = _jogForwardButtonPressed;
                _jogForwardButtonPressed = value;

                RaisePropertyChanged(() => this.ForwardButtonPressed);

                // Same transition rules as ReverseButtonPressed, in the forward direction.
                if (oldValue != value)
                {
                    if (value && (IsBusy == false))
                    {
                        ActionJogStartEvent(JoggingDirection.Forward);
                    }
                    else if (value == false)
                    {
                        ActionJogStopEvenet(JoggingDirection.Forward);
                    }
                }
            }
        }

        /// <summary>
        /// No per-settings UI update is done in this view model.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID) { }

        public bool UpdateDisplay(ThorlabsConnectionManager.ConnectionStates? connectionState, PolarizerStatus status)
        {
            bool isMoving = false;

            if (connectionState != null)
            {
                _positionControlViewModel.Connected = (connectionState == ThorlabsConnectionManager.ConnectionStates.Connected);
            }

            if (status != null)
            {
                // The result reports whether the status shows motion, and it is false when no
                // status is passed.
                isMoving = DeviceStatus.UpdateStatus(status);
            }

            return isMoving;
        }

        public void UpdateStepsPerDegree(decimal stepsPerDegree)
        {
            DeviceStatus.UpdateStepsPerDegree(stepsPerDegree);
        }

        protected override void RefreshDisplay()
        { }

        protected override void UpdateStatusDisplay()
        {
            // Recomputes whether the target can be edited from CanMove and the paddle's enabled
            // status.
            PositionController.TargetEnabled = CanMove && DeviceStatus.IsEnabled;
        }

        protected override void RefreshConfiguration()
        { }
    }
}
