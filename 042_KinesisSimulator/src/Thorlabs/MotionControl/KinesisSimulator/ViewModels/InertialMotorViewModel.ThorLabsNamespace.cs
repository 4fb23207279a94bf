/*
 * Drives one inertial motor channel from the WPF UI. Initialize fetches the channel's
 * InertialMotorSimulator, subscribes to its status events and starts it, and Uninitialize removes
 * the subscription. Each status event is stored on the UI thread and rendered as the Positions
 * text. Cached relay commands send zero, jog, absolute-move and stop requests to the motor for the
 * selected Channel. Initialize must run before Uninitialize, which otherwise dereferences a null
 * simulator.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.WPF;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    public class InertialMotorViewModel : GenericChannelViewModel
    {
        private readonly InertialMotor _motor;
        private InertialMotorSimulator _simulator;
        /// <summary>
        /// Set from the bay address; passed as the first argument of every motor command and used
        /// to look up the simulator.
        /// </summary>
        private readonly byte _channelAddress;

        public InertialMotorViewModel(InertialMotor device, byte bayAddress, string channelName) :
            base(device, bayAddress, channelName)
        {
            ActuatorName = channelName;
            _channelAddress = bayAddress;
            _motor = device;
        }

        public override void Initialize()
        {
            _simulator = _motor.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
            // The handler is attached before the simulator starts, so any status event raised
            // during start-up already reaches it.
            _simulator.InitializeSimulator();
        }

        private void GenericMotorViewModel_StatusUpdated(InertialMotorStatus status)
        {
            // We need to ensure that the change notifications are done on the main thread
            // otherwise WPF throws an exception
            if (System.Windows.Application.Current == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // Replaces the stored status with one built from the event's data, then
                        // rebuilds the Positions text.
                        _status = new InertialMotorStatus(status.Data);
                        UpdateStatus();
                    }));
        }

        /// <summary>
        /// The selected channel index, starting at 1; it is cast to short for every motor command.
        /// </summary>
        private int _channel = 1;
        public int Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                RaisePropertyChanged(() => Channel);
                // UpdateStatus lists all four positions whatever the channel, so this only
                // refreshes the Positions text.
                UpdateStatus();
            }
        }


        /// <summary>
        /// Starts as a default status so the Positions text can be built before the first event
        /// arrives.
        /// </summary>
        private InertialMotorStatus _status = new InertialMotorStatus();
        private string _actuatorName;

        private void UpdateStatus()
        {
            // Writes one line per position in invariant culture so the text does not follow the
            // user's locale; positions 10, 0, -5 and 0 give four lines reading 10, 0, -5 and 0.
            var sb = new StringBuilder();
            sb.AppendLine(_status.Data.Position1.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine(_status.Data.Position2.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine(_status.Data.Position3.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine(_status.Data.Position4.ToString(CultureInfo.InvariantCulture));
            Positions = sb.ToString();
        }

        public override void Uninitialize()
        {
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }

        public ICommand ClickZeroCommand
        {
            // Each command is created on first access and cached, so bindings always receive the
            // same instance.
            get { return _getZeroCommand ?? (_getZeroCommand = new RelayCommand(Zero)); }
        }

        public ICommand ClickJogForwardCommand
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
        }

        public ICommand ClickJogBackCommand
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogReverse)); }
        }

        public ICommand ClickMoveAbsCommand
        {
            get { return _getMoveAbsCommand ?? (_getMoveAbsCommand = new RelayCommand(MoveAbsolute)); }
        }

        public ICommand ClickStopImmediateCommand
        {
            get { return _getStopImmediateCommand ?? (_getStopImmediateCommand = new RelayCommand(MoveStopImmediate)); }
        }

 
        private void Zero()
        {
            // The null-conditional call turns the command into a no-op when no motor was supplied;
            // in an unchecked context the short cast wraps large values, so a Channel of 65537
            // becomes 1.
            _motor?.ZeroPosition(_channelAddress, (short)_channel);
        }

        private void JogForward()
        {
            _motor?.Jog(_channelAddress, (short)_channel, TravelDirection.Forwards);
        }

        private void JogReverse()
        {
            _motor?.Jog(_channelAddress, (short)_channel, TravelDirection.Reverse);
        }

        private void MoveAbsolute()
        {
            // Sends TargetPosition as it stands, with no range check here.
            _motor?.MoveAbsolute(_channelAddress, (short)_channel, TargetPosition);
        }

        private void MoveStopImmediate()
        {
            _motor?.MoveStop(_channelAddress, (short)_channel);
        }
        #region INPUT AND OUTPUT PROPERTIES
        /// <summary>
        /// Gets or sets the actuator name.
        /// </summary>
        /// <value>
        /// The actuator name.
        /// </value>
        public string ActuatorName
        {
            get
            {
                return _actuatorName;
            }
            set
            {
                _actuatorName = value;
                RaisePropertyChanged(() => ActuatorName);
            }
        }

        private string _positions;
        public string Positions
        {
            get
            {
                return _positions;
            }
            set
            {
                _positions = value;
                RaisePropertyChanged(() => Positions);
            }
        }

        private int _targetStepSize;
        public int TargetStepSize
        {
            get
            {
                return _targetStepSize;
            }
            set
            {
                _targetStepSize = value;
                RaisePropertyChanged(() => TargetStepSize);
            }
        }


        /// <summary>
        /// Target for MoveAbsolute; setting it only stores the value and raises a notification, and
        /// the move happens through ClickMoveAbsCommand.
        /// </summary>
        private int _targetPosition;
        public int TargetPosition
        {
            get
            {
                return _targetPosition;
            }
            set
            {
                _targetPosition = value;
                RaisePropertyChanged(() => TargetPosition);
            }
        }

        #endregion INPUT AND OUTPUT PROPERTIES

        private ICommand _getZeroCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getMoveAbsCommand;
        private ICommand _getStopImmediateCommand;
    }
}
